/*
 * Static entry point for purchases. Init picks the mobile payment backend once, and Pay forwards
 * to it, so Init must run before Pay or Pay dereferences null.
 */
using UnityEngine;

namespace AlveMex.Payment
{
    public static class Payments
    {
        private static IPayments payment;

        public static void Init()
        {
            if (payment != null)
            {
                return;
            }

            payment = new MobilePayments();
        }

        public static void Pay(string requestId, string productId)
        {
            payment.Pay(requestId, productId);
        }
    }
}
