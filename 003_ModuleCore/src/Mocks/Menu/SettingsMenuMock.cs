/*
 * Returns the fixed settings list, built anew on each call: two entries whose MenuData.Location
 * names the view they open, changing the PIN first and signing out second.
 */
using System.Collections.Generic;
using Module.Core.Models.Menu;

namespace Module.Core.Mocks.Menu
{
    /// <summary>
    /// Entries of the settings list.
    /// </summary>
    public static class SettingsMenuMock
    {
        public static IEnumerable<Models.Menu.Menu> Fetch()
        {
            return new List<Models.Menu.Menu>
            {
                new Models.Menu.Menu
                {
                    Name = "Change PIN",
                    MenuData = new MenuData { Location = "ChangePinView" }
                },
                new Models.Menu.Menu
                {
                    Name = "Sign Out",
                    MenuData = new MenuData { Location = "LoggingOutView" }
                }
            };
        }
    }
}
