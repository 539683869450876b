/*
 * Table data as string headers and jagged string rows; nothing checks row length against Headers.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataGridViewTemplateModel
    {
        public string[][] Rows;
        public string[] Headers;
        public string Image;
        public string SubTitle;
        public string Title;
        public string Filename;
    }
}
