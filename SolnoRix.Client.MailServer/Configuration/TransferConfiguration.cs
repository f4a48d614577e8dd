/*
 * Reads transfer settings from appSettings on every access and falls back to fixed defaults when a
 * value is missing, unparsable or out of range.
 */
using System;
using System.Collections.Generic;

using SolnoRix.Configuration;

namespace SolnoRix.Client.MailServer.Configuration {

	public static class TransferConfiguration {
        public static List<string> EmailTransferServerServiceAddressList {
	        get {
		        var addressList = new List<string>();
                
                // Checks keys Email.Transfer.Service.Address.1 through .10 in order and skips
                // empty ones, so setting only .1 and .3 gives a two-item list; a new list is built
                // on each read.
                for (var i = 1; i < 11; i++) {
                    var key = string.Format("Email.Transfer.Service.Address.{0}", i);
                    var address = System.Configuration.ConfigurationManager.AppSettings[key];
                    if(!string.IsNullOrEmpty(address)) {
                        addressList.Add(address);
                    }
                }
                return addressList;
            }
        }

        public static int EmailUploadDataChunkSize {
            get {
                const int defaultDataSize = 10000;
                const int minimumDataSize = 1000;
                const int maximumDataSize = 64000;

                var dataSize = defaultDataSize;
                // Accepts 1000 to 64000 inclusive; missing or non-numeric text, or a value such as
                // 500 or 70000, yields 10000.
                if (!int.TryParse(System.Configuration.ConfigurationManager.AppSettings["Email.Upload.Data.Size"] ?? string.Empty, out dataSize)) {
                    return defaultDataSize;
                }

                if (dataSize >= minimumDataSize && dataSize <= maximumDataSize) {
                    return dataSize;
                }
                return defaultDataSize;
            }
        }
        
        public static Boolean EnableAutoRestart {
            get {
                // Only text that Boolean.TryParse accepts, such as true or False, can enable
                // restart; a missing or unrecognised value means false.
                var autoRestart = System.Configuration.ConfigurationManager.AppSettings.Get("Email.Transfer.Auto.Restart.Enabled");
                if (string.IsNullOrEmpty(autoRestart)) {
                    return false;
                }

                var enableAutoRestart = false;
                var enabled = Boolean.TryParse(autoRestart, out enableAutoRestart);
                if (enabled) {
                    return enableAutoRestart;
                }

                return false;
            }
        }

        public static Int32 AutoRestartMaxRetries {
            get {
                const Int32 defaultMaxRetries = 10;
                const Int32 minMaxRetries = 1;
                const Int32 maxMaxRetries = 20;

                Int32 maxRetries;
                var configVal = System.Configuration.ConfigurationManager.AppSettings["Email.Transfer.Auto.Restart.Max.Retries"] ?? string.Empty;
                // Accepts 1 to 20 inclusive and otherwise gives 10, so 0, 25 and missing text all
                // give 10.
                if (!Int32.TryParse(configVal, out maxRetries)) {
                    return defaultMaxRetries;
                }

                if (maxRetries >= minMaxRetries && maxRetries <= maxMaxRetries) {
                    return maxRetries;
                }

                return defaultMaxRetries;
            }
        }
	}
}
