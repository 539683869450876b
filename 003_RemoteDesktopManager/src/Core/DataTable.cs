namespace Core
{
    public class DataTable
    {
        public DataTable()
        {
            this.Rows = new RowCollection(this);
        }

        public DataColumnCollection Columns { get; } = new DataColumnCollection();

        public RowCollection Rows { get; }
    }
}
