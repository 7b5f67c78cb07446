/*
 * Holds the group list; LoadGroups fills it and receives AddinAPIHelper's shared cancellation
 * token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Act.Outlook.WebAPI.Contracts;

namespace DalviDor.Services;

public interface IGroupService
{
    List<Group> Groups { get; }
    Task<bool> LoadGroups(CancellationToken token);
}
