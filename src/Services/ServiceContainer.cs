/*
 * Keeps one shared registry mapping an interface type to a single service object, created lazily
 * on first access to Current with a logger already registered. Startup registers the notification
 * service and API clients first, then the services built from them, each sharing the one logger
 * and configuration. Get returns null for an unregistered type, and registering a type twice
 * throws because Dictionary.Add rejects duplicate keys, so Startup can run only once.
 */
using System;
using System.Collections.Generic;
using Act.Outlook.WebAPI;
using Act.Outlook.WebAPI.Repository;

namespace DalviDor.Services;

public class ServiceContainer
{
    private static ServiceContainer _instance;

    private Dictionary<Type, object> _service = new();

    private ServiceContainer()
    {
        RegisterInstance<ILogSupport>(new LogSupport());
    }

    public static ServiceContainer Current => _instance ??= new();

    public T RegisterInstance<T>(object instance) where T : class
    {
        _service.Add(typeof(T), instance);
        // The object is stored even if it is not a T; the as cast then returns null here, and Get
        // later returns null too.
        return instance as T;
    }

    public bool ServiceExists<T>() => _service.ContainsKey(typeof(T));

    public T Get<T>() where T : class
    {
        if (ServiceExists<T>())
            return _service[typeof(T)] as T;

        return null;
    }

    public static void Startup(ActWebApiConfiguration configuration)
    {
        var sc = Current;
        var log = sc.Get<ILogSupport>();
        sc.RegisterInstance<INotificationService>(new NotificationService());
        var apiClient = sc.RegisterInstance<IApiClient>(new ApiClient(configuration, log));
        var companyClient = sc.RegisterInstance<ICompaniesClient>(new CompaniesClient(configuration, log));
        var groupClient = sc.RegisterInstance<IGroupsClient>(new GroupsClient(configuration, log));
        var attachClient = sc.RegisterInstance<IAttachmentsClient>(new AttachmentsClient(configuration, log));
        sc.RegisterInstance<IContactsClient>(new ContactsClient(configuration, log));
        sc.RegisterInstance<IMetadataClient>(new MetadataClient(configuration, log));
        var prefService = sc.RegisterInstance<IPreferenceService>(new PreferenceService(apiClient, log));
        sc.RegisterInstance<IActivityService>(new ActivityService(apiClient, attachClient, prefService, log));
        sc.RegisterInstance<ICompanyService>(new CompanyService(apiClient, log));
        sc.RegisterInstance<IContactService>(new ContactService(apiClient, companyClient, groupClient, log));
        sc.RegisterInstance<IUserService>(new UserService(apiClient, log));
        sc.RegisterInstance<IGroupService>(new GroupService(apiClient, log));
    }
}
