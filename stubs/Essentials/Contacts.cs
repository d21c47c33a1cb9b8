// Stands in for Xamarin.Essentials' Contacts: there is no address book, so the contacts are the ones given by the
// setting SYRIRIA_CONTACTS ("Name=phone;Name=phone"), or none when it is not set.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class ContactPhone
    {
        public ContactPhone(string phoneNumber)
        {
            PhoneNumber = phoneNumber;
        }

        public string PhoneNumber { get; }
    }

    public class Contact
    {
        public string DisplayName { get; set; }

        public List<ContactPhone> Phones { get; set; } = new List<ContactPhone>();
    }

    public static class Contacts
    {
        public static Task<IEnumerable<Contact>> GetAllAsync(CancellationToken cancellationToken = default)
        {
            var setting = Environment.GetEnvironmentVariable("SYRIRIA_CONTACTS") ?? "";
            IEnumerable<Contact> contacts = setting
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Split(new[] { '=' }, 2))
                .Select(x => new Contact
                {
                    DisplayName = x[0].Trim(),
                    Phones = x.Length > 1 ? new List<ContactPhone> { new ContactPhone(x[1].Trim()) } : new List<ContactPhone>()
                })
                .ToList();
            return Task.FromResult(contacts);
        }
    }
}
