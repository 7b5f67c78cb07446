/*
 * Builds one shared registry that maps service interface types to instances and hands them out
 * through IServiceProvider.GetService. The private constructor fills it once, in a fixed order,
 * and GetServiceProvider creates it on first use. Several services receive the registry itself.
 * One database info object is stored under two interface keys, and the configuration object is
 * also stored under a second key.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using Act.Framework;
using Act.Outlook.Service.Desktop;
using Act.Outlook.Service.Interfaces;
using Act.Outlook.Service.Shared;
using Act.Outlook.Addin.Shared;

namespace DalviDor
{
	/// <summary>
	/// Provides a way to access services used in the add-in class via the IServiceProvider interface.
	/// </summary>
	public class Services : IServiceProvider
	{
		/// <summary>
		/// Keyed by interface type; AddService overwrites any entry for the same type, so a later
		/// registration replaces an earlier one.
		/// </summary>
		protected Dictionary<Type, object> services;

		private static Services serviceProvider;

		private Services()
		{
			try
			{
					// Must run first because it creates the dictionary that every later AddService
					// call writes into.
					InitService1();
					InitService3();
					InitService4();
					InitService2();
			}
			catch (Exception)
			{
				throw;
			}
		}

		private void InitService1()
		{
			if (services == null)
			{
				services = new Dictionary<Type, object>();

			}
			this.AddService(typeof(ILoggingService), new LoggingService());
			this.AddService(typeof(IOutlookAddressBookService), new OutlookAddressBookService(this));
			IDatabaseInfoService databaseInfoService = new DatabaseInfoService(this);
			this.AddService(typeof(IDatabaseInfoService), databaseInfoService);
			this.AddService(typeof(IDesktopDatabaseInfoService), databaseInfoService);
		}
		private void InitService2()
		{
			this.AddService(typeof(IACTAddinActionHandler), new ACTAddinActionHandler());
		}
		private void InitService3()
		{
			this.AddService(typeof(IConfigurationService), new ConfigurationService(this));
			// Reuses the object registered on the previous line; the two lines must stay in this
			// order, or the lookup throws KeyNotFoundException.
			this.AddService(typeof(IConfigLaunchAct), this.GetService(typeof(IConfigurationService)));
			this.AddService(typeof(IACTAddinResources), new ACTAddinResources());
			this.AddService(typeof(ILogExceptionHandler), new LogExceptionHandler());
		}

		private void InitService4()
		{
			// The container holds an ActFramework instance and is itself registered so consumers
			// can resolve it.
			IUnityContainer container = new UnityContainer();
			container.RegisterInstance(new ActFramework());
			this.AddService(typeof(IUnityContainer), container);
			this.AddService(typeof(IHistoryXMLWriterService), new HistoryXMLReaderWriterService(this));
		}

		private void AddService(Type serviceType, object service)
		{
			if (serviceType == null)
			{
				throw new ArgumentNullException("serviceType");
			}

			if (service == null)
			{
				throw new ArgumentNullException("service");
			}

			services[serviceType] = service;
		}

		public object GetService(Type serviceType)
		{
			if (serviceType == null)
			{
				throw new ArgumentNullException("serviceType");
			}

			// The indexer throws KeyNotFoundException for an unregistered type; it never returns
			// null.
			return services[serviceType];
		}

		public static Services GetServiceProvider()
		{
			// The instance is created on the first call and the same one is returned afterwards.
			if (serviceProvider == null)
			{
				serviceProvider = new Services();
			}
			return serviceProvider;
		}
	}
}
