using System;
using System.Runtime.InteropServices;
using System.Resources;

using Microsoft.Practices.Unity;
using Act.Outlook.Integration;
using Act.Outlook.Service.Desktop;
using Act.Outlook.Service.Shared;
using Act.Outlook.Addin.Shared;
using Act.Outlook.Win.Integration;

using AbExtension = Act.Outlook.Service.Desktop.AbExtension;
using Act.Shared.Sync;
using Act.Shared.Localization;

namespace DalviDor
{
    /// <summary>
    /// The main entry-point for the Act! Outlook Addin
    /// </summary>
    [ Guid( "764902B9-26D2-4FD7-978D-DF5107717D01" )]
    [ ProgId( "DalviDor.Connect" ) ]
    public class Connect : Act.Outlook.Addin.Shared.Connect
    {
        #region Data Members

        /// <summary>
        /// The COM ProgId
        /// </summary>
        public new const string PROG_ID = "DalviDor.Connect";

        /// <summary>
        /// Preference Name for Last Public Database File Used
        /// </summary>
        private const string LASTDB = "LastDBFileUsed";

        private static ResourceManager globalResource = null;

        #endregion


        #region Construction

        #region public Connect()

        /// <summary>
        /// The base constructor runs first with the shared service provider and PROG_ID. Redemption
        /// is then loaded from the Act install path, ahead of anything the add-in does with it.
        /// </summary>
        public Connect()
            : base( Services.GetServiceProvider(), PROG_ID, false )
        {
            string actPath = CommonUtility.GetActInstallPath( ServiceProviderType.Framework );
            OutlookFactory.LoadRedemption( actPath );
        }

        #endregion
        #endregion


        #region Properties
        /// <summary>
        /// This is static because the COM register function runs with no Connect instance and needs
        /// the localized add-in name and description.
        /// </summary>
        public static ResourceManager GlobalResource
        {
            get
            {
                if( globalResource != null )
                {
                    return globalResource;
                }

                globalResource = new ActResourceManager( "DalviDor.GlobalResource", typeof( Connect ).Assembly );

                return globalResource;
            }
        }
        #endregion
        #region Routines

        /// <summary>
        /// Registers the Addin for COM / Outlook interop purposes
        /// </summary>
        /// <param name="type">The type to register</param>
        [ComRegisterFunction]
        internal static void Register( Type type )
        {
            COMHelper_Register(
                type,
                PROG_ID,
                GlobalResource.GetString( "COMAddinName" ),
                GlobalResource.GetString( "COMAddinDescription" )
                );
        }
        /// <summary>
        /// Unregisters the Addin from the COM / Outlook interop purposes
        /// </summary>
        /// <param name="type">The type to unregister</param>
        [ComUnregisterFunction]
        internal static void Unregister( Type type )
        {
            // Unregister must pass the same PROG_ID that Register used, or the registration
            // entries are left behind.
            COMHelper_Unregister( type, PROG_ID );
        }

        #endregion
    }
}
