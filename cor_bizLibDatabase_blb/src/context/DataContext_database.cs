/*
 * Provides a business data context named "database" that wraps the given DataContext by passing
 * both to the base class.
 */
namespace cor_bizLibDatabase_blb.context
{
  using raldelio.data.context;
  using raldelio.business.context;

  using cor_bizLibDatabase_blb.classes.instances;
  
  public class DataContext_database : BusinessDataContext
  {
    public const string DataContextName = "database";

    #region Constructor

    public DataContext_database(DataContext aDataContext)
      : base(DataContextName, aDataContext)
    {
    }

    #endregion Constructor
  }
}
