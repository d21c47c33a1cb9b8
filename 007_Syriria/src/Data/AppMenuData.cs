/*
 * Builds the per-role home menus and the account menu as a new dictionary on every call. There are
 * four role lists, keyed "tp", "mcverified", "mpverified" and "mcpverified". Each starts from a
 * base set and then gets extra entries appended in a fixed order, so the shared items always land
 * after the role-specific ones. The "account" list depends on two inputs: a positive subscription
 * setting id puts a QR entry first, and a Roles value containing "tp" puts an upgrade entry last.
 * Each entry pairs a label and icon with a MenuData, whose Location is the page to open and whose
 * Data is what that page receives as its "data" parameter.
 */
using Module.Core.Constants;
using Module.Core.Models;
using Module.Core.Models.Menu;
using Module.Core.Models.User;
using System;
using System.Collections.Generic;
using System.Linq;
using static Module.Core.Constants.ScanQrConstant;

namespace Syriria.Data
{
    /// <summary>
    /// Holds no state, and every list is built inside Fetch, so a caller can change a returned list
    /// without affecting later calls.
    /// </summary>
    public static class AppMenuData
    {
        /// <summary>
        /// Reads userInfo only for its Roles value and subscriptionSettingId only for the account
        /// menu. The result always has exactly five keys, and each is added once to a fresh
        /// dictionary, so Add never meets a duplicate.
        /// </summary>
        public static Dictionary<string, IEnumerable<Menu>> Fetch(UserInfo userInfo, int subscriptionSettingId)
        {
            var dict = new Dictionary<string, IEnumerable<Menu>>();
            // Base list for the "tp" role. After the appends below it ends with MounTPS, Schedule
            // Pickup and Katalog, for eight entries in all.
            var listMenuTp = new List<Menu>()
            {
                new Menu()
                {
                    Name = "Top up",
                    ImageUrl = "ic_deposit_inverted.png",
                    MenuData = new MenuData()
                    {
                        Location = "SelectWalletView"
                    }
                },
                new Menu()
                {
                    Name = "Jual",
                    ImageUrl = "ic_buy_materials.png",
                    MenuData = new MenuData()
                    {
                        Location = "OrderBasketView",
                        Data = false,
                    }
                },
                new Menu()
                {
                    Name = "Posisi Lapak",
                    ImageUrl = "ic_mp_nearby.png",
                    MenuData = new MenuData()
                    {
                        Location = "NearbyMPView"
                    }
                },
                new Menu()
                {
                    Name = "Cash out",
                    ImageUrl = "ic_withdraw_inverted.png",
                    MenuData = new MenuData()
                    {
                        Location = "SelectBankingView"
                    }
                },
                new Menu()
                {
                    Name = "Tagihan",
                    ImageUrl = "ic_pulsa.png",
                    MenuData = new MenuData()
                    {
                        Location = "BillersView"
                    }
                },
            };

            // Starts with the same five entries as the "tp" list, but as separate Menu objects. It
            // later gets Pickup where the others get MounTPS, and ends with eight entries.
            var listMenuMcVerified = new List<Menu>()
            {
                new Menu()
                {
                    Name = "Top up",
                    ImageUrl = "ic_deposit_inverted.png",
                    MenuData = new MenuData()
                    {
                        Location = "SelectWalletView"
                    }
                },
                 new Menu()
                {
                    Name = "Jual",
                    ImageUrl = "ic_buy_materials.png",
                    MenuData = new MenuData()
                    {
                        Location = "OrderBasketView",
                        Data = false,
                    }
                },
                new Menu()
                {
                    Name = "Posisi Lapak",
                    ImageUrl = "ic_mp_nearby.png",
                    MenuData = new MenuData()
                    {
                        Location = "NearbyMPView"
                    }
                },
                new Menu()
                {
                    Name = "Cash out",
                    ImageUrl = "ic_withdraw_inverted.png",
                    MenuData = new MenuData()
                    {
                        Location = "SelectBankingView"
                    }
                },
                new Menu()
                {
                    Name = "Tagihan",
                    ImageUrl = "ic_pulsa.png",
                    MenuData = new MenuData()
                    {
                        Location = "BillersView"
                    }
                },
            };

            // Only this list has both Jual and Beli. Both open OrderBasketView, which gets false
            // for Jual and true for Beli as its data. Its map entry opens NearbyMCPView, while the
            // Posisi Lapak entries in the other lists open NearbyMPView.
            var listMenuMpVerified = new List<Menu>()
            {
                new Menu()
                {
                    Name = "Top up",
                    ImageUrl = "ic_deposit_inverted.png",
                    MenuData = new MenuData()
                    {
                        Location = "SelectWalletView"
                    }
                },
                new Menu()
                {
                    Name = "Jual",
                    ImageUrl = "ic_buy_materials.png",
                    MenuData = new MenuData()
                    {
                        Location = "OrderBasketView",
                        Data = false,
                    }
                },
                new Menu()
                {
                    Name = "Beli",
                    ImageUrl = "ic_buy.png",
                    MenuData = new MenuData()
                    {
                        Location = "OrderBasketView",
                        Data = true
                    }
                },
                new Menu()
                {
                    Name = "Cash out",
                    ImageUrl = "ic_withdraw_inverted.png",
                    MenuData = new MenuData()
                    {
                        Location = "SelectBankingView"
                    }
                },
                new Menu()
                {
                    Name = "Posisi Pabrik",
                    ImageUrl = "ic_mp_nearby.png",
                    MenuData = new MenuData()
                    {
                        Location = "NearbyMCPView"
                    }
                },
                new Menu()
                {
                    Name = "Tagihan",
                    ImageUrl = "ic_pulsa.png",
                    MenuData = new MenuData()
                    {
                        Location = "BillersView"
                    }
                },
            };

            // The shortest base list, with no Jual and no map entry. It gets MounTPS and Katalog
            // but is left out of Schedule Pickup, so it ends with six entries.
            var listMenuMcpVerified = new List<Menu>()
            {
                new Menu()
                {
                    Name = "Top up",
                    ImageUrl = "ic_deposit_inverted.png",
                    MenuData = new MenuData()
                    {
                        Location = "SelectWalletView"
                    }
                },
                new Menu()
                {
                    Name = "Beli",
                    ImageUrl = "ic_buy.png",
                    MenuData = new MenuData()
                    {
                        Location = "OrderBasketView",
                        Data = true
                    }
                },
                new Menu()
                {
                    Name = "Cash out",
                    ImageUrl = "ic_withdraw_inverted.png",
                    MenuData = new MenuData()
                    {
                        Location = "SelectBankingView"
                    }
                },
                new Menu()
                {
                    Name = "Tagihan",
                    ImageUrl = "ic_pulsa.png",
                    MenuData = new MenuData()
                    {
                        Location = "BillersView"
                    }
                },
            };

            // Three of the four roles get MounTPS, and mcverified gets Pickup instead.
            // HomeViewModel's NavigateCommand matches this exact Name to log an analytics event,
            // so renaming it stops that event.
            listMenuTp.Add(new Menu()
            {
                Name = "MounTPS",
                ImageUrl = "ic_schedule_pickup.png",
                MenuData = new MenuData()
                {
                    Location = "SubscriptionDashboardView"
                }
            });

            listMenuMpVerified.Add(new Menu()
            {
                Name = "MounTPS",
                ImageUrl = "ic_schedule_pickup.png",
                MenuData = new MenuData()
                {
                    Location = "SubscriptionDashboardView"
                }
            });

            listMenuMcpVerified.Add(new Menu()
            {
                Name = "MounTPS",
                ImageUrl = "ic_schedule_pickup.png",
                MenuData = new MenuData()
                {
                    Location = "SubscriptionDashboardView"
                }
            });

            // The only entry unique to mcverified; it opens MCPickupView and carries no Data.
            listMenuMcVerified.Add(new Menu()
            {
                Name = "Pickup",
                ImageUrl = "ic_schedule_pickup.png",
                MenuData = new MenuData()
                {
                    Location = "MCPickupView"
                }
            });

            // The roles that sell ("Jual") can also have their waste picked up at a set date; the
            // catalogue's "data" is the price type each role sells at, as MaterialMenuView picks it.
            foreach (var list in new[] { listMenuTp, listMenuMcVerified, listMenuMpVerified })
            {
                // A new Menu is created for each list inside the loop, so the three lists never
                // share an instance.
                list.Add(new Menu()
                {
                    Name = "Schedule Pickup",
                    ImageUrl = "ic_schedule_pickup.png",
                    MenuData = new MenuData()
                    {
                        Location = "SchedulePickupView"
                    }
                });
            }

            // Each tuple pairs a list with the string its Katalog entry carries, and mpverified
            // and mcpverified both use "mcpprice". This is the last append, so Katalog is the
            // final item in every role list, for example the ninth for mpverified.
            foreach (var (list, priceType) in new[] { (listMenuTp, "mpprice"), (listMenuMcVerified, "tpprice"), (listMenuMpVerified, "mcpprice"), (listMenuMcpVerified, "mcpprice") })
            {
                list.Add(new Menu()
                {
                    Name = "Katalog",
                    ImageUrl = "ic_buy_materials.png",
                    MenuData = new MenuData()
                    {
                        Location = "MaterialItemListView",
                        Data = priceType
                    }
                });
            }

            // These keys must match the role strings HomeViewModel.InitializeMenu picks its tab
            // from; a role outside these four is shown the "tp" list there.
            dict.Add("tp", listMenuTp);
            dict.Add("mcverified", listMenuMcVerified);
            dict.Add("mpverified", listMenuMpVerified);
            dict.Add("mcpverified", listMenuMcpVerified);

            // Account entries carry no ImageUrl. Terms of Service sets DataType to
            // typeof(WebModel) alongside its WebModel Data for WebView.
            var accountMenu = new List<Menu>()
            {
                new Menu()
                {
                    Name = "Account Bank",
                    MenuData = new MenuData()
                    {
                        Location = "BankingListView"
                    }
                },
                new Menu()
                {
                    Name = "Change PIN",
                    MenuData = new MenuData()
                    {
                        Location = "ChangePinView"
                    }
                },
                new Menu()
                {
                    Name = "Terms of Service",
                    MenuData = new MenuData()
                    {
                        Location = "WebView",
                        Data = new WebModel() { Url =  "https://recycler.example/privacy-policy/"},
                        DataType = typeof(WebModel)
                    }
                }
            };

            // An id of zero or below leaves out the QR entry. With an id of 42, index 0 becomes a
            // QR entry whose QRData holds Name "SubscriptionPickup" and Data "42", which pushes
            // Account Bank to index 1.
            if (subscriptionSettingId > 0)
            {
                accountMenu.Insert(0,
                    new Menu()
                    {
                        Name = "QR Langganan Pick Up",
                        MenuData = new MenuData()
                        {
                            Location = "QRView",
                            Data = new QRData() { Name = "SubscriptionPickup", Data = subscriptionSettingId.ToString() },
                            DataType = typeof(QRData)
                        }
                    });
            }

            // Checked with Contains, not the exact comparison HomeViewModel uses to pick the tab.
            // For a "tp" user with id 42 the account menu ends with five entries: QR, Account
            // Bank, Change PIN, Terms of Service and this upgrade entry.
            if (userInfo.Roles.Contains("tp"))
            {
                accountMenu.Add(new Menu()
                {
                    Name = "Tingkatkan Akun sebagai Mitra",
                    MenuData = new MenuData()
                    {
                        Location = "UpgradePartnerAccountView"
                    }
                });
            }

            dict.Add("account", accountMenu);

            return dict;
        }
    }
}
