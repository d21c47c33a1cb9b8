/*
 * Builds, in one static call, the whole tree of top-up instructions: groups, each holding payment
 * methods, each holding one TopupStep with numbered StepModel entries and a destination number.
 * Fetch assembles two TopupGroup objects from literals and returns them through an IEnumerable
 * return type. The objects are new on each call and no state is kept between calls. The phone
 * number flows only into the VANo of the second group's two methods, and every other value is a
 * constant written here.
 */
using Module.Wallet.Models.Topup;
using System.Collections.Generic;

namespace Module.Wallet.Data
{
    /// <summary>
    /// Static top-up instructions. Only the DorveNor entries depend on the phone number.
    /// </summary>
    public class TopupData
    {
        /// <summary>
        /// A new list is built on every call, so callers may change it freely. A null or empty
        /// phoneNumber still yields the DorveNor entries with a bare prefix.
        /// </summary>
        public static IEnumerable<TopupGroup> Fetch(string phoneNumber)
        {
            // List keeps insertion order, so enumerating the result yields the first group and
            // then the second, with methods in the order written. Step numbers are typed into each
            // StepModel's No by hand, not taken from list position. Inserting or removing a step
            // therefore means renumbering the entries after it. For example, dropping step 3 from
            // a five-step list leaves 1, 2, 4, 5 until the later No values are edited.
            var list = new List<TopupGroup>()
            {
                new TopupGroup() //SyririaPay
                {
                    // ImageUri values are bare file names, and the extension varies (.png on most
                    // entries, .jpg on two), so each literal is used exactly as written rather
                    // than built from Name. A group carries no vendor code of its own; Vendor
                    // lives on each method's TopupStep.
                    ImageUri = "syriria.png",
                    Name = "Syriria Pay",
                    Methods = new List<TopupMethod>()
                    {
                        new TopupMethod()
                        {
                            // The five methods in this group share one pattern: five steps where
                            // only step 2 names the bank, a fixed VANo literal, Editable set to
                            // true and a Vendor code. VANo is a string, so its digits stay exactly
                            // as typed. Vendor is written separately from Name and does not always
                            // repeat it: the third and fourth use a 'bank' prefix and the fifth a
                            // short code. Any code that compares Vendor values has to use these
                            // exact strings.
                            ImageUri = "bca.png",
                            Name = "Bank BCA",
                            TopupStep = new TopupStep()
                            {
                                Steps = new List<StepModel>()
                                {
                                    new StepModel() { No = 1, Text = "Insert your ATM card and enter your PIN."},
                                    new StepModel() { No = 2, Text = "Pilih 'Transfer' lalu klik 'KE REK BCA'."},
                                    new StepModel() { No = 3, Text = "Masukkan Nomor Rekening tujuan lalu pilih benar"},
                                    new StepModel() { No = 4, Text = "Masukkan 'Jumlah Uang'"},
                                    new StepModel() { No = 5, Text = "Setelah transaksi berhasil, maka saldo Syriria anda dalam waktu 2 jam akan bertambah secara otomatis"},
                                },
                                VANo = "6900999168",
                                Editable = true,
                                Vendor = "bca"
                            }
                        },
                        new TopupMethod()
                        {
                            ImageUri = "mandiri.png",
                            Name = "Bank Mandiri",
                            TopupStep = new TopupStep()
                            {
                                 Steps = new List<StepModel>()
                                {
                                    new StepModel() { No = 1, Text = "Insert your ATM card and enter your PIN."},
                                    new StepModel() { No = 2, Text = "Pilih 'Transfer' lalu klik 'KE REK Mandiri'."},
                                    new StepModel() { No = 3, Text = "Masukkan Nomor Rekening tujuan lalu pilih benar"},
                                    new StepModel() { No = 4, Text = "Masukkan 'Jumlah Uang'"},
                                    new StepModel() { No = 5, Text = "Setelah transaksi berhasil, maka saldo Syriria anda dalam waktu 2 jam akan bertambah secara otomatis"},
                                },
                                VANo = "1180035003333",
                                Editable = true,
                                Vendor = "mandiri",
                            }
                        },
                        new TopupMethod()
                        {
                            ImageUri = "bni.png",
                            Name = "Bank BNI",
                            TopupStep = new TopupStep()
                            {
                                Steps = new List<StepModel>()
                                {
                                    new StepModel() { No = 1, Text = "Insert your ATM card and enter your PIN."},
                                    new StepModel() { No = 2, Text = "Pilih 'Transfer' lalu klik 'KE REK BNI'."},
                                    new StepModel() { No = 3, Text = "Masukkan Nomor Rekening tujuan lalu pilih benar"},
                                    new StepModel() { No = 4, Text = "Masukkan 'Jumlah Uang'"},
                                    new StepModel() { No = 5, Text = "Setelah transaksi berhasil, maka saldo Syriria anda dalam waktu 2 jam akan bertambah secara otomatis"},
                                },
                                VANo = "3035003330",
                                Editable = true,
                                Vendor = "bankbni",
                            }
                        },
                        new TopupMethod()
                        {
                            ImageUri = "bri.png",
                            Name = "Bank BRI",
                            TopupStep = new TopupStep()
                            {
                                Steps = new List<StepModel>()
                                {
                                    new StepModel() { No = 1, Text = "Insert your ATM card and enter your PIN."},
                                    new StepModel() { No = 2, Text = "Pilih 'Transfer' lalu klik 'KE REK BRI'."},
                                    new StepModel() { No = 3, Text = "Masukkan Nomor Rekening tujuan lalu pilih benar"},
                                    new StepModel() { No = 4, Text = "Masukkan 'Jumlah Uang'"},
                                    new StepModel() { No = 5, Text = "Setelah transaksi berhasil, maka saldo Syriria anda dalam waktu 2 jam akan bertambah secara otomatis"},
                                },
                                VANo = "116701000248304",
                                Editable = true,
                                Vendor = "bankbri"
                            }
                        },
                        new TopupMethod()
                        {
                            ImageUri = "bankmandirisyariah.jpg",
                            Name = "Bank Syariah Mandiri",
                            TopupStep = new TopupStep()
                            {
                                Steps = new List<StepModel>()
                                {
                                    new StepModel() { No = 1, Text = "Insert your ATM card and enter your PIN."},
                                    new StepModel() { No = 2, Text = "Pilih 'Transfer' lalu klik 'KE REK Bank Syariah Mandiri'."},
                                    new StepModel() { No = 3, Text = "Masukkan Nomor Rekening tujuan lalu pilih benar"},
                                    new StepModel() { No = 4, Text = "Masukkan 'Jumlah Uang'"},
                                    new StepModel() { No = 5, Text = "Setelah transaksi berhasil, maka saldo Syriria anda dalam waktu 2 jam akan bertambah secara otomatis"},
                                },
                                VANo = "78000009981",
                                Editable = true,
                                Vendor = "bsm"
                            }
                        },
                    }
                },
                new TopupGroup()
                {
                    ImageUri = "dorvenor.png",
                    Name = "DorveNor Pay",
                    Methods = new List<TopupMethod>()
                    {

                        new TopupMethod()
                        {
                            // DorveNor channels leave Editable false because the number is derived
                            // from the user's phone.
                            ImageUri = "ic_atm.png",
                            Name = "Channel Bank Lain",
                            TopupStep = new TopupStep()
                            {
                                Steps = new List<StepModel>()
                                {
                                    new StepModel() { No = 1, Text = "Pilih menu 'Transfer Antar Bank'"},
                                    new StepModel() { No = 2, Text = "Masukkan Kode Bank (Bank DKI '111')"},
                                    new StepModel() { No = 3, Text = "Masukkan Nomor Rekening '9980+ nomor handphone' (contoh: 99800812345678) lalu pilih benar"},
                                    new StepModel() { No = 4, Text = "Masukkan 'Jumlah Uang'"},
                                    new StepModel() { No = 5, Text = "Setelah transaksi berhasil, maka saldo DorveNor Pay anda akan bertambah secara otomatis"},
                                },
                                VANo = "9980 "+phoneNumber
                            }
                        },

                        new TopupMethod()
                        {
                            ImageUri = "bankdki.jpg",
                            Name = "ATM Bank DKI",
                            TopupStep = new TopupStep()
                            {
                                Steps = new List<StepModel>()
                                {
                                    new StepModel() { No = 1, Text = "Pilih menu 'Pembayaran'"},
                                    new StepModel() { No = 2, Text = "Pilih menu 'Virtual Account'"},
                                    new StepModel() { No = 3, Text = "Masukkan Virtual Account '9980+ nomor handphone' (contoh: 99800812345678) lalu pilih benar"},
                                    new StepModel() { No = 4, Text = "Kode Pembayaran Dikosongkan, lalu pilih lanjutkan"},
                                    new StepModel() { No = 5, Text = "Masukkan Nominal Transaksi, lalu pilih lanjutkan"},
                                    new StepModel() { No = 6, Text = "Apabila Nominal Transaksi dan Virtual Account benar dengan pilih tombol benar"},
                                    new StepModel() { No = 7, Text = "Setelah transaksi berhasil, maka saldo DorveNor Pay anda akan bertambah secara otomatis"},
                                },
                                VANo = "9980 "+phoneNumber
                            }
                        },
                    }
                }

            };
            // The second group's VANo is plain concatenation with no formatting or validation. A
            // phone of "0812" gives "9980 0812", and a leading "+" or spaces pass through
            // unchanged, so "+62812" gives "9980 +62812".
            return list;
        }
    }
}
