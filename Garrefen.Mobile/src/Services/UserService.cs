/*
 * Serves single users through the base class's synchronisation after initializing, and throws
 * NotSupportedException when asked to list all users.
 */
using Garrefen.Dto.Entity;
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.Model.Entity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Garrefen.Mobile.Services
{
    public class UserService : BaseDataService<UserDto, User>
    {
        protected override string ApiUrl => $"{Settings.BaseApiEndpoint}/users";

        public override async Task<UserDto> GetItemAsync(int id, bool downloadContent = false)
        {
            // With no InitializeAsync override here, the repository used is whatever the base
            // class sets up.
            await InitializeAsync();

            return await SynchroniseItemAsync(id, true, downloadContent);
        }

        public override Task<IEnumerable<UserDto>> GetItemsAsync(bool forceRefresh = false)
        {
            throw new NotSupportedException("This method is not supported in UserStore");
        }
    }
}
