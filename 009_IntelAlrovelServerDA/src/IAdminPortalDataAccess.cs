/*
 * Declares the user operations for the admin portal. Users can be listed with an optional role
 * filter, fetched by id or email, and removed or updated, with each change answered by a bool. It
 * also covers setting a reset flag, reading the locked minutes by email and checking a named
 * permission.
 */
using Intel.Alrovel.Server.Model;
using System;
using System.Collections.Generic;

namespace Intel.Alrovel.Server.DA
{
    //public interface that defines the Admin Portal DataAccess actions
    public interface IAdminPortalDataAccess
    {
        List<Model.User> GetUsersList(Guid? roleId);
        Model.User GetUser(Guid? id, string email);
        bool RemoveUser(Guid id);
        bool UpdateUser(Model.User user);
        bool UpdateUserRole(Guid userId, Guid roleId);
        bool ModifyResetFlag(Guid userId, bool resetflag);
        int GetMinutesLockedFromUser(string email);
        bool ValidatePermission(string email, string permission);        
    }
}
