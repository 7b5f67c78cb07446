/*
 * Reads address book entries stored under the numbered subkeys 1 to 3 of a current-user registry
 * key and turns them into ABDatabaseItem objects. LoadControl fills a selection control with every
 * valid entry and preselects the configured one. ConfiguredDatabase picks the entry named by the
 * key's default value, or else the first valid numbered entry. It throws when no entry is usable.
 */
using System;
using System.Collections.Generic;
using Act.Outlook.Service.Interfaces;
using Microsoft.Win32;
using Act.Outlook.Service;
using Act.Outlook.Service.Shared;
using DalviDor.Controls;
using DalviDor.Dialogs;
using DalviDor;
using Act.Outlook.Message.Reader;

namespace DalviDor.Classes
{
	class DatabaseControlHelper
	{
		internal const string DATABASE_REGISTRY_KEY = @"Software\Act\OutlookAddressBooks";
		protected const string DATABASE_USER_VALUE_KEY = @"User";
		protected const string DATABASE_PASSWORD_VALUE_KEY = @"Password";
		protected const string DATABASE_PADFILE_VALUE_KEY = @"padFile";

		public static void LoadControl( SelectActDatabaseControl controlToLoad )
		{
			// ConfiguredDatabase is evaluated first, so its no-address-books exception escapes
			// before any entries are read here.
			LoadDatabases( ConfiguredDatabase, controlToLoad );
		}

		private static void LoadDatabases( IDatabaseInfo configuredDB, SelectActDatabaseControl controlToLoad )
		{
			List<IDatabaseInfo> databases = new List<IDatabaseInfo>();
			using(RegistryKey key = Registry.CurrentUser.OpenSubKey(DATABASE_REGISTRY_KEY))
			{
				string padFile;
				string userName;
				string password;
				// Only indexes 1 to 3 are read. Entries missing a PAD path or user name are
				// skipped, as are entries whose PAD file cannot be opened.
				for(int index = 1; index<4; index++)
				{
					using( RegistryKey addressBookKey = key.OpenSubKey( index.ToString() ) )
					{
						if( addressBookKey != null )
						{
							padFile = (string)addressBookKey.GetValue( DATABASE_PADFILE_VALUE_KEY );
							userName = (string)addressBookKey.GetValue( DATABASE_USER_VALUE_KEY );
							password = (string)addressBookKey.GetValue( DATABASE_PASSWORD_VALUE_KEY );
							addressBookKey.Close();
							if( !string.IsNullOrEmpty( padFile ) && !string.IsNullOrEmpty( userName ) )
							{
								ABDatabaseItem ai = new ABDatabaseItem(padFile, userName, password, index);
								if(ai.IsValid)
									databases.Add( new ABDatabaseItem(padFile, userName, password, index) );
							}
						}
					}
				}
			}
			controlToLoad.Items = databases;
			controlToLoad.SelectedItem = configuredDB;
		}

		public static IDatabaseInfo ConfiguredDatabase
		{
			get
			{
				RegistryKey appKey = Registry.CurrentUser;
				string padFile = null;
				string userName = null;
				string password = null;
				int AbsIndex = 0;
				
				//Find selected address books
				using( RegistryKey key = appKey.OpenSubKey( DatabaseControlHelper.DATABASE_REGISTRY_KEY ) )
				{
					// Reading with a default of 0 means a missing default value leads into the
					// fallback search below.
					// Without the root key there is no default, and the search below finds no book.
					object defObject = key?.GetValue( "", 0 ); //looks for default value on registry
					// Proceeds only for a non-empty, nonzero default; for example, a default of 2
					// opens subkey "2" and records AbsIndex 2.
					if( defObject != null && defObject.ToString() != string.Empty && ( int ) defObject != 0 ) //default address book index store on registry are from 1 - 3
					{
						//open database key
						using( RegistryKey addressBookKey = key.OpenSubKey( defObject.ToString() ) )
						{
							if( addressBookKey != null)
							{
								padFile = ( string ) addressBookKey.GetValue( DatabaseControlHelper.DATABASE_PADFILE_VALUE_KEY );
								userName = ( string ) addressBookKey.GetValue( DatabaseControlHelper.DATABASE_USER_VALUE_KEY );
								password = ( string ) addressBookKey.GetValue( DatabaseControlHelper.DATABASE_PASSWORD_VALUE_KEY );
								AbsIndex = ( int ) defObject;
								addressBookKey.Close();
							}
						}
					}
				}
				//Find the first valid ab
				if( padFile == null || padFile == string.Empty )
				{
					// Reached when the default is absent or zero, or when it names a slot with no
					// PAD path. The first slot whose PAD file opens is returned; if none opens,
					// the no-address-books exception is thrown.
					using( RegistryKey key = appKey.OpenSubKey( DatabaseControlHelper.DATABASE_REGISTRY_KEY ) )
					{
						for( int index = 1; index < 4; index++ )
						{
							using( RegistryKey addressBookKey = key?.OpenSubKey( index.ToString() ) )
							{
								if( addressBookKey != null )
								{
									padFile = (string)addressBookKey.GetValue( DatabaseControlHelper.DATABASE_PADFILE_VALUE_KEY );
									userName = ( string ) addressBookKey.GetValue( DatabaseControlHelper.DATABASE_USER_VALUE_KEY );
									password = ( string ) addressBookKey.GetValue( DatabaseControlHelper.DATABASE_PASSWORD_VALUE_KEY );
									addressBookKey.Close();
									ABDatabaseItem ai = new ABDatabaseItem( padFile, userName, password, index);
									if(ai.IsValid)
										return ai;
								}
							}
						}
					}
					throw new ConfigurationServiceNoAddressBooksException();
				}

				// If the default slot's PAD file cannot be opened, the result is null rather than
				// a fallback to another slot.
				ABDatabaseItem db = new ABDatabaseItem( padFile, userName, password ,AbsIndex );
				return db.IsValid ? db : null;
			}
		}

		/// <summary>
		/// Chekcs db's registry key against db's in the address book service and returns a matching address book
		/// </summary>
		private static IDatabaseInfo CheckConfiguredDatabaseInfoAgainstAddressbook( IDatabaseInfo configuredDatabase )
		{
			IServiceProvider sp = Services.GetServiceProvider();
			IOutlookAddressBookService ab = ( IOutlookAddressBookService ) sp.GetService( typeof( IOutlookAddressBookService ) );
			List<IDatabaseInfo> databases = ab.AddressBooks;
			if( databases.Count.Equals( 0 ) )
				return null;

			//check on index first its cheaper
			foreach( IDatabaseInfo db in databases )
			{
				// This is the configured item's own Equals, so for an ABDatabaseItem it compares
				// registry indexes.
				if( configuredDatabase.Equals( db ) )
					return configuredDatabase;
			}
			// The second pass matches database and host ignoring case but compares the user name
			// exactly. If neither pass matches, the service's first address book is returned; an
			// empty list returns null earlier.
			foreach( IDatabaseInfo db in databases )
			{
				if( db.Database.ToLower().Equals( configuredDatabase.Database.ToLower() ) &&
					db.Host.ToLower().Equals( configuredDatabase.Host.ToLower() ) &&
					db.UserName.Equals( configuredDatabase.UserName ) )
					return db;
			}
			return ab.FirstAddressBook;
		}

		protected RegistryKey rootKey = Registry.CurrentUser;



	}
}
