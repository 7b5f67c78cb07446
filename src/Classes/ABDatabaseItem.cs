/*
 * Describes one configured address book database, built from a PAD file path, credentials and a
 * registry index. The constructor opens the PAD file to read the host and database name. Any
 * failure there marks the item invalid instead of throwing, so callers must check IsValid.
 */
using System;
using Act.Outlook.Service.Interfaces;
using Microsoft.Win32;
using Act.Framework;

namespace DalviDor.Classes
{
	internal class ABDatabaseItem : IDatabaseInfo
	{
		private string name = null;
		private string host = null;
		private string padFile = null;
		private string username = null;
		private string password = null;
		private int index;
		private bool valid;

		public ABDatabaseItem( string pad, string user, string pass, int key)
		{
			padFile = pad;
			username = user;
			password = pass;
			index = key;
			valid = true;
			try
			{
				PADFile pf = new PADFile();
				pf.OpenPAD( padFile );
				host = pf.Host;
				name = pf.DatabaseName;
			}
			catch( Exception )
			{
				valid = false;
			}
		}

		public int RegistryKey
		{
			get
			{
				return index;
			}
		}

		public string PadFilename
		{
			get
			{
				return padFile;
			}
		}

		#region IDatabaseInfo Members

		public string PadFile
		{
			get
			{
				return padFile;
			}
		}

		public string UserName
		{
			get
			{
				return username;
			}
		}

		public string Password
		{
			get
			{
				return password;
			}
		}

		public string Host
		{
			get
			{
				return host;
			}
		}

		public string Database
		{
			get
			{
				return name;
			}
		}

		public bool IsValid
		{
			get
			{
				return valid;
			}
		}

		#endregion

		/// <summary>
		/// The display text comes from a resource format string filled with host and database.
		/// </summary>
		public override string ToString()
		{
			return string.Format( GlobalResource.DatabaseInfoDisplayString, Host, Database ); 
		}

		public override bool Equals( object obj )
		{
			if( obj == null )
				return false;

			ABDatabaseItem db = obj as ABDatabaseItem;

			if( db == null )
				return false;

			// Equality depends only on the registry index, so two items from the same slot match
			// even if their other fields differ.
			return db.index == index;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
