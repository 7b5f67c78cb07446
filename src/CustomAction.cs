/*
 * Holds a static, overridable database choice, and creates a Connect for each instance, whose
 * constructor loads Redemption from the Act install path.
 */
using Act.Outlook.Integration;
using Act.Outlook.Service.Desktop;
using Act.Outlook.Service.Shared;

using AbExtension = Act.Outlook.Service.Desktop.AbExtension;

namespace DalviDor
{
  public class CustomAction
  {
    #region Data Members

    private static ABDatabaseItem m_ABDatabaseItem;

    /// <summary>
    /// Gets or sets the currently configured database
    /// </summary>
    public static ABDatabaseItem DatabaseItem
    {
      get
      {
        if( m_ABDatabaseItem != null )
          return m_ABDatabaseItem;

        // With nothing set, the configured database is fetched afresh on every read and is not
        // stored in the field.
        return (ABDatabaseItem)DatabaseControlHelper.ConfiguredDatabase( Services.GetServiceProvider() );
      }
      set { m_ABDatabaseItem = value; }
    }
    #endregion

    Connect addActionConnection = new Connect();

    public CustomAction()
    {

    }
  }
}
