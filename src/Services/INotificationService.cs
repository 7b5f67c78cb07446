/*
 * AddinAPIHelper.Load calls ShowUnableToConnectNotification when any load fails.
 */
namespace DalviDor.Services;

public interface INotificationService
{
    void ShowNotification(string title, string message);
    void ShowUnableToConnectNotification();
}
