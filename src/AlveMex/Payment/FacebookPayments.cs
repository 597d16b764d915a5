/*
 * Starts a Facebook canvas purchase of one unit of the product, tagged with the request id. When
 * the pay dialog closes, it logs the raw result, clears the platform-dialog flag and sends the
 * result dictionary to the server for verification.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

namespace AlveMex.Payment
{
	public class FacebookPayments : IPayments
	{
	    public void Pay(string requestId, string productId)
	    {
	        FB.Canvas.Pay(productId, "purchaseitem", 1, null, null, requestId, null, null, PaymentCallback);
	    }

	    private void PaymentCallback(IPayResult result)
		{
			DebugLogs.DebuggerLineAdd("Payment callback: " + result.RawResult, true);
		    var dict = result.ResultDictionary;
            PlatformsHelper.IsPlatformDialogActive = false;
		    // The cast requires the result dictionary to actually be a Dictionary<string, object>.
		    NetworkConnection.Instance.SendPaymentVerification((Dictionary<string, object>)dict);
		}
	}
}
