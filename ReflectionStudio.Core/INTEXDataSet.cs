using System.Data;

namespace ReflectionStudio.Core.Database
{
    /// <summary>
    /// The screens' dataset: a query's result is merged into these tables by name.
    /// </summary>
    public class INTEXDataSet : DataSet
    {
        public INTEXDataSet()
        {
            this.Tables.Add("ABPOS");
            this.Tables.Add("GAAUFYARN");
            this.Tables.Add("YARNREQSUM");
        }

        public DataTable ABPOS
        {
            get
            {
                return this.Tables["ABPOS"];
            }
        }
    }
}
