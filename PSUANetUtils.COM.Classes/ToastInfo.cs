/*
 * Carries a toast's identifier and action as two settable strings.
 */
using System;

namespace PSUANetUtils.COM.Classes
{
    public class ToastInfo
    {
        public string Id { get; set; }
        public string Action { get; set; }
    }
}
