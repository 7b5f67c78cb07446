/*
 * Holds the CRM's users and the signed-in user; LoadUserInfos runs first in AddinAPIHelper.Load.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Act.Outlook.WebAPI.Contracts;

namespace DalviDor.Services;

public interface IUserService
{
    List<UserInfo> UserInfos { get; }
    UserInfo CurrentUserInfo { get; }
    Task<bool> LoadUserInfos();
}
