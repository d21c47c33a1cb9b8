/*
 * Starts the Play services SMS Retriever on the application context and exposes the app hash that
 * an incoming SMS must contain to be matched to this app.
 */
#region References

using Android.App;
using Android.Gms.Auth.Api.Phone;
using Android.Gms.Tasks;
using Android.Runtime;
using Syriria.Droid.Helpers;
using Module.Core.Services.Sms;

#endregion

[assembly: Xamarin.Forms.Dependency(typeof(Syriria.Droid.Services.SmsService))]
namespace Syriria.Droid.Services
{
	public class SmsService : ISmsService
	{
		private class SuccessListener : Java.Lang.Object, IOnSuccessListener
		{
			public void OnSuccess(Java.Lang.Object result)
			{
			}		
		}

		private class FailureListener : Java.Lang.Object, IOnFailureListener
		{
			public void OnFailure(Java.Lang.Exception e)
			{
			}
		}

		public void ListenToSmsRetriever()
		{
			var client = SmsRetriever.GetClient(Application.Context);
			// StartSmsRetriever returns a task at once, and the listeners run later, when the
			// retriever starts or fails.
			var task = client.StartSmsRetriever();
			task.AddOnSuccessListener(new SuccessListener());
			task.AddOnFailureListener(new FailureListener());			
		}

		public string GetAppHash()
		{
			return AppHashKeyHelper.GetAppHashKey(Application.Context);
		}
	}
}
