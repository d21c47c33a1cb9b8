/*
 * Supplies the static bill-payment menu, grouped by category name. Fetch builds a new dictionary
 * on each call, mapping "Utilities", "Entertainment" and "Insuransi" to lists of Menu items. Each
 * item pairs a display name and an icon file with a MenuData. In MenuData, Location names the view
 * to open and the optional Data passes an argument to that view. Nothing is cached, so callers may
 * change the returned collections without affecting later calls.
 */
using Module.Core.Models.Menu;
using System.Collections.Generic;

namespace Module.Biller.Data
{
    /// <summary>
    /// Has no fields; all menu content lives in the collection initializer inside Fetch, so adding
    /// or moving an entry means editing that literal.
    /// </summary>
    public static class BillerMenuData
    {
        /// <summary>
        /// Keys are the category labels exactly as written, including the spelling "Insuransi". A
        /// caller that indexes the dictionary with any other string gets a KeyNotFoundException.
        /// </summary>
        public static Dictionary<string, IEnumerable<Menu>> Fetch()
        {
            return new Dictionary<string, IEnumerable<Menu>>{

                {
                    "Utilities",
                    new List<Menu>
                    {
                        new Menu
                        {
                            // Pulsa, Pascabayar and Internet all open BillerMobileView and differ
                            // only in Data ("credit", "postpaid", "internet"), so that view has to
                            // read Data to choose its mode. Entries without Data leave that
                            // property unset.
                            Name = "Pulsa",
                            ImageUrl = "ic_pulsa.png",
                            MenuData = new MenuData
                            {
                                Location = "BillerMobileView",
                                Data = "credit"
                            }
                        },
                        new Menu
                        {
                            Name = "Listrik",
                            ImageUrl = "ic_tagihan_pln.png",
                            MenuData = new MenuData
                            {
                                Location = "BillerElectricityView"
                            }
                        },
                        new Menu
                        {
                            Name = "Air",
                            ImageUrl = "ic_air.png",
                            MenuData = new MenuData
                            {
                                Location = "BillerPDAMListView"
                            }
                        },
                        new Menu
                        {
                            Name = "Pascabayar",
                            ImageUrl = "ic_pulsa.png",
                            MenuData = new MenuData
                            {
                                Location = "BillerMobileView",
                                Data = "postpaid"
                            }
                        },
                        new Menu
                        {
                            Name = "Telkom",
                            ImageUrl = "ic_telkom.png",
                            MenuData = new MenuData
                            {
                                Location = "BillerTelkomView"
                            }
                        },
                        new Menu
                        {
                            Name = "Internet",
                            ImageUrl = "ic_paket_data.png",
                            MenuData = new MenuData
                            {
                                Location = "BillerMobileView",
                                Data = "internet"
                            }
                        }
                    }
                },

                {
                    "Entertainment",
                    new List<Menu>
                    {
                        new Menu
                        {
                            // Every entry in this category routes to UnderConstructionView, so
                            // none of them opens a biller screen.
                            Name = "Game",
                            ImageUrl = "ic_game.png",
                            MenuData = new MenuData
                            {
                                Location = "UnderConstructionView"
                            }
                        },
                        new Menu
                        {
                            Name = "Tix.ID",
                            ImageUrl = "ic_buy_materials.png",
                            MenuData = new MenuData
                            {
                                Location = "UnderConstructionView"
                            }
                        },
                        new Menu
                        {
                            Name = "Digital Vouchers",
                            ImageUrl = "ic_insentif.png",
                            MenuData = new MenuData
                            {
                                Location = "UnderConstructionView"
                            }
                        }
                    }
                },
                {
                    "Insuransi",
                    new List<Menu>
                    {
                        new Menu
                        {
                            // The only insurance entry; it sets no Data, so BillerBPJSView
                            // receives no mode argument.
                            Name = "BPJS",
                            ImageUrl = "ic_bpjs.png",
                            MenuData = new MenuData
                            {
                                Location = "BillerBPJSView"
                            }
                        }
                    }
                },
            };
        }
    }
}
