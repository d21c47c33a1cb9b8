#region References

using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Gms.Auth.Api.Phone;
using Android.Gms.Common.Apis;
using Module.Core.Events;

#endregion

namespace Syriria.Droid.Services
{
	/// <summary>
	/// Receives the SMS that the SMS Retriever started by SmsService hands over, and passes the one-time code it
	/// carries to the code screen.
	/// </summary>
	[BroadcastReceiver(Enabled = true, Exported = true)]
	[IntentFilter(new[] { SmsRetriever.SmsRetrievedAction })]
	public class SmsReceiver : BroadcastReceiver
	{
		public override void OnReceive(Context context, Intent intent)
		{
			var extras = intent.Extras;
			var status = (Statuses)extras.Get(SmsRetriever.ExtraStatus);
			if (status.StatusCode == CommonStatusCodes.Success)
			{
				// The code screens take the four-digit code that the message text carries.
				GlobalEvents.SendSMSReceived(this, Regex.Match(extras.GetString(SmsRetriever.ExtraSmsMessage), @"\d{4}").Value);
			}
		}
	}
}
