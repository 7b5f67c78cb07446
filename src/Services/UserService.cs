/*
 * Loads the list of users from the API and picks the one whose username matches the user name
 * stored in the current user's registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Act.Outlook.WebAPI;
using Act.Outlook.WebAPI.Contracts;
using Act.Outlook.WebAPI.Repository;

namespace DalviDor.Services;

public class UserService : IUserService
{
    private ILogSupport _logSupport;
    private IApiClient _apiClient;
    public List<UserInfo> UserInfos { get; private set; } = new();

    public UserInfo CurrentUserInfo { get; private set; } = new();

    public UserService(IApiClient apiClient, ILogSupport log)
    {
        _apiClient = apiClient;
        _logSupport = log;
    }

    public async Task<bool> LoadUserInfos()
    {
        bool success = false;
        _logSupport.BeginMethod("LoadUserInfos");
        try
        {
            var response = await _apiClient.UsersGetAsync().ConfigureAwait(false);
            // On failure the previous list is kept and false is returned, but the current user is
            // still looked up below.
            UserInfos = response.Result.ToList();
            success = true;
        }
        catch (Exception ex)
        {
            _logSupport.LogError(ex, "LoadUserInfos");
        }

        var currentUserName = Utilities.HKCUSOFTWARE_KeyValue(@"ACT\APFWOutlookAddressBooks\1", "user");
        // Find returns null when no username matches, compared case-insensitively under the
        // current culture, so CurrentUserInfo can become null even though it starts as an empty
        // UserInfo.
        CurrentUserInfo = UserInfos.Find(ui => String.Equals(ui.Username, currentUserName, StringComparison.CurrentCultureIgnoreCase));
        _logSupport.EndMethod("LoadUserInfos");
        return success;
    }
}
