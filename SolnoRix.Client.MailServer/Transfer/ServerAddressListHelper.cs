/*
 * Orders the configured transfer service addresses so that the last address saved as good comes
 * first, and stores that address in the application settings.
 */
using System.Collections.Generic;
using SolnoRix.Client.MailServer.Configuration;
using SolnoRix.Client.MailServer.Properties;

namespace SolnoRix.Client.MailServer.Transfer {
    public static class ServerAddressListHelper {

		public static IEnumerable<string> GetServerAddressList() {
            var addressList = TransferConfiguration.EmailTransferServerServiceAddressList;
            var lastKnownGoodTransferServiceAddress = Settings.Default.LastGoodEmailTransferServiceAddress;

            // The saved address moves to the front only if it is still configured: A, B, C with B
            // saved becomes B, A, C, and an unlisted saved address is ignored.
            // TransferConfiguration builds a new list on each read, so changing this list does not
            // affect later reads.
            if (!string.IsNullOrEmpty(lastKnownGoodTransferServiceAddress) && addressList.Contains(lastKnownGoodTransferServiceAddress)) {
                addressList.Remove(lastKnownGoodTransferServiceAddress);
                addressList.Insert(0, lastKnownGoodTransferServiceAddress);
            }
            return addressList;
        }


        public static void SaveLastKnownGoodTransferServiceAddress(string address) {
            Settings.Default.LastGoodEmailTransferServiceAddress = address;
            Settings.Default.Save();
        }
    }
}
