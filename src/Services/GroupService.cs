/*
 * Fetches all groups through the API client and caches them in Groups, reporting success as a bool
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Act.Outlook.WebAPI;
using Act.Outlook.WebAPI.Contracts;
using Act.Outlook.WebAPI.Repository;

namespace DalviDor.Services;

public class GroupService : IGroupService
{
    private ILogSupport _logSupport;

    private IApiClient _apiClient;
    public List<Group> Groups { get; set; } = new();

    public GroupService(IApiClient client, ILogSupport logSupport)
    {
        _apiClient = client;
        _logSupport = logSupport;
    }

    public async Task<bool> LoadGroups(CancellationToken token)
    {
        bool success = false;
        _logSupport.BeginMethod("LoadGroups");
        try
        {
            var response = await _apiClient.GroupsGetAsync(token);
            // Groups is replaced only after the call returns; on any exception the previous list
            // stays and the method returns false.
            Groups = response.Result.ToList(); 

            success = true;
        }
        catch (Exception ex)
        {
            _logSupport.LogError(ex, "LoadGroups");
        }

        // EndMethod is logged on both the success and failure paths because exceptions are caught
        // above.
        _logSupport.EndMethod("LoadGroups");
        return success;
    }
}
