// Stands in for Azure Notification Hubs' Android SDK (WindowsAzure.Messaging): registrations of this device
// with the hub, kept for the run. As the SDK does, a registration without a device handle fails with a Java
// exception.
using System.Collections.Generic;
using Android.Content;

namespace WindowsAzure.Messaging
{
    public class Registration : Java.Lang.Object
    {
        internal Registration(string pnsHandle, string[] tags)
        {
            PNSHandle = pnsHandle;
            Tags = tags;
        }

        public string PNSHandle { get; }

        public string[] Tags { get; }
    }

    public class TemplateRegistration : Registration
    {
        internal TemplateRegistration(string pnsHandle, string templateName, string template, string[] tags) : base(pnsHandle, tags)
        {
            TemplateName = templateName;
            BodyTemplate = template;
        }

        public string TemplateName { get; }

        public string BodyTemplate { get; }
    }

    public class NotificationHub : Java.Lang.Object
    {
        private static readonly Dictionary<string, List<Registration>> Hubs = new Dictionary<string, List<Registration>>();

        private readonly string _hubPath;

        /// <summary>
        /// connectionString and context are ignored: registrations go into a dictionary shared by
        /// this process and keyed by hub path, not to the hub service that the SDK reaches with the
        /// connection string.
        /// </summary>
        public NotificationHub(string notificationHubPath, string connectionString, Context context)
        {
            _hubPath = notificationHubPath;
        }

        /// <summary>The registrations held by a hub, newest last.</summary>
        public static IReadOnlyList<Registration> RegistrationsOf(string hubPath)
        {
            lock (Hubs)
            {
                return Hubs.TryGetValue(hubPath, out var list) ? list.ToArray() : new Registration[0];
            }
        }

        public Registration Register(string pnsHandle, params string[] tags) => Add(new Registration(pnsHandle, tags));

        public TemplateRegistration RegisterTemplate(string pnsHandle, string templateName, string template, params string[] tags)
        {
            return (TemplateRegistration)Add(new TemplateRegistration(pnsHandle, templateName, template, tags));
        }

        public void Unregister()
        {
            lock (Hubs)
            {
                Hubs.Remove(_hubPath);
            }
        }

        private Registration Add(Registration registration)
        {
            if (string.IsNullOrEmpty(registration.PNSHandle))
            {
                throw new Java.Lang.Exception("pnsHandle");
            }
            lock (Hubs)
            {
                if (!Hubs.TryGetValue(_hubPath, out var list))
                {
                    Hubs[_hubPath] = list = new List<Registration>();
                }
                list.RemoveAll(r => r.GetType() == registration.GetType() && (registration as TemplateRegistration)?.TemplateName == (r as TemplateRegistration)?.TemplateName);
                list.Add(registration);
                return registration;
            }
        }
    }
}
