namespace Daldevel.RemoteDesktopManager.Business
{
    public class CountryInfo
    {
        public string CountryName { get; set; }

        public override string ToString()
        {
            return this.CountryName;
        }
    }
}
