/*
 * Reads news and alerts from the remote Loopback server while the device is online, and falls back
 * to the local database when it is offline, when the server returns null, or when a call throws.
 * Server results are written into the local store so the offline path has data: news goes in with
 * one bulk call, and alerts go in one at a time. A locally stored Installation record anchors the
 * alert queries: its created time, converted to UTC, bounds which alerts are fetched, listed and
 * counted, and the record also carries the push token sent to the server. Each data method catches
 * all exceptions and returns null, zero or local data instead.
 */
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LoopbackSDK;
using Newtonsoft.Json;
using Plugin.Connectivity;

namespace EmergencyAlert
{
    public class BusinessLogic
    {
		/// <summary>
		/// Created once when the type is initialized, and SharedInstance always returns this one
		/// object, so every page shares it; the constructor is not hidden, so other instances can
		/// still be made.
		/// </summary>
		static readonly BusinessLogic _singleton = new BusinessLogic();
		public static BusinessLogic SharedInstance()
		{
			return _singleton;
		}


        /// <summary>
        /// Returns server news only when the device is online and the server answers with a
        /// non-null list; in every other case, including any exception, the result comes from the
        /// local database.
        /// </summary>
        public async Task<IEnumerable<NewsView>> GetAllNews()
        {
            IEnumerable<NewsView> news;
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    news = await LoopbackManager.SharedInstance().FindAll<NewsView>();
                    if (news == null)
                    {
                        news = await App.Database.GetNewsAsync();
                    }
                    else
                    {
                        // The save is not awaited, so the server list is returned without waiting
                        // for the local copy to be written.
                        App.Database.CreateNewsAsync(news);
                    }
                }
                else
                {
                    news = await App.Database.GetNewsAsync();
                }
                return news;
            }
            catch (Exception)
            {
                // Network or server failures end here, so the caller gets the cached news; if this
                // database read itself throws, the exception leaves the method.
                news = await App.Database.GetNewsAsync();
            }
            return news;
        }

        /// <summary>
        /// Syncs alerts from the server into the local table and returns the server's list, or the
        /// local list when offline, when the server returns null, or when anything throws; the
        /// pages call it for this side effect before they refresh the title bar.
        /// </summary>
        public async Task<IEnumerable<Alert>> FetchAlertsAsync()
        {
            IEnumerable<Alert> alerts;
            try
            {
                Installation installation = await App.Database.GetInstallationDetailsAsync();
                // On first run there is no installation record, so one is made with the current
                // time as created, and only alerts after this moment are requested; the save is
                // started but not awaited.
                if (installation == null)
                {
                    installation = new Installation
                    {
                        id = 0,
                        created = DateTime.Now,
                        deviceType = Utils.IsAndroid ? Enums.DeviceType.Android.ToString() : Enums.DeviceType.iOS.ToString()
                    };
                    App.Database.SaveInstallationAsync(installation).DoNotWait();
                }

                if (CrossConnectivity.Current.IsConnected)
                {
                    // The filter carries the install time in UTC, the same form the alert times
                    // are stored in; the Where and Parameters types set the field and the
                    // comparison.
                    Filter f = new Filter(new Where<Parameters<DateTime>>(new Parameters<DateTime>(installation.created.ToUniversalTime())));
                    alerts = await LoopbackManager.SharedInstance().FindAll<Alert>(f);
                    if (alerts != null)
                    {
                        foreach (Alert a in alerts)
                        {
                            // Each alert is looked up by id one at a time, so a list of n alerts
                            // costs n reads plus up to n writes.
                            var storedAlert = await App.Database.GetAlertByIdAsync(a.id);
                            if (storedAlert == null)
                            {
                                await App.Database.CreateAlertAsync(a);
                            }
                            else if (DateTime.Compare(a.lastUpdated, storedAlert.lastUpdated) > 0)
                            {
                                // A newer server copy overwrites the stored dates and status and
                                // sets isRead back to false, so an updated alert shows as unread
                                // again; for example, stored 10:00 against server 10:05 gives
                                // Compare > 0 and the update runs, while equal times leave the row
                                // as it is.
                                await App.Database.ExecuteAsync("UPDATE [Alert] SET isRead=?, onsetDateTime=?, expires=?, lastUpdated=?, statusbool=? WHERE Id=?",
                                   false, a.onsetDateTime, a.expires, a.lastUpdated, a.statusbool, a.id);
                            }
                        }
                    }
                    else
                    {
                        // On this path the caller gets the local table; on the path above it gets
                        // the server list, not the merged local rows.
                        alerts = await App.Database.GetAlertsAsync();
                    }
                }
                else
                {
                    alerts = await App.Database.GetAlertsAsync();
                }
                return alerts;
            }
            catch (Exception)
            {
                alerts = await App.Database.GetAlertsAsync();
            }
            return alerts;
        }

        //Get alerts where sent date is after device install date
        public async Task<IEnumerable<Alert>> GetAlertsAsync()
        {
            try
            {
                Installation installation = await App.Database.GetInstallationDetailsAsync();
                if (installation == null)
                {
                    // Without an installation record there is no install time to filter on, so the
                    // caller gets null rather than an empty list.
                    return null;
                }
                // Alert times are stored in UTC, so the install time is compared in UTC too.
                return await App.Database.GetActiveAlertsAsync(installation.created.ToUniversalTime());
            }
            catch (Exception)
            {
            }
            // Exceptions are swallowed, so null means either that no installation exists or that
            // the read failed.
            return null;
        }

        /// <summary>
        /// Reads only the local database, and returns null when the read throws.
        /// </summary>
        public async Task<Alert> GetAlertByIdAsync(int id)
        {
            try
            {
                return await App.Database.GetAlertByIdAsync(id);
            }
            catch (Exception)
            {
            }
            return null;
        }

        // Register device token to server.
        public async Task<Installation> RegisterDevice(string token)
        {
            try
            {
                // Save the device to the local database.
                Installation installation = await App.Database.GetInstallationDetailsAsync();
                // Creates the record if it is missing, using the current time as created;
                // otherwise it keeps the existing created time and replaces only the token.
                if (installation == null)
                {
                    installation = new Installation
                    {
                        id = 0,
                        created = DateTime.Now,
                        deviceToken = token,
                        deviceType = Utils.IsAndroid ? Enums.DeviceType.Android.ToString() : Enums.DeviceType.iOS.ToString()
                    };
                }
                else
                {
                    installation.deviceToken = token;
                }
                // The local save is not awaited, so the server post below starts without waiting
                // for it.
                App.Database.SaveInstallationAsync(installation).DoNotWait();

                //Save device to mobile server
                var inst = new Installation{ deviceToken = installation.deviceToken, deviceType = installation.deviceType, created = installation.created };
                // The posted object carries only the token, device type and created time, not the
                // local id; the server's reply is returned, or null if anything throws.
                return await LoopbackManager.SharedInstance().PostByUrl<Installation>("installations/registerDevice",inst);
            }
            catch (Exception)
            {
                return null;
            }
        }

        // Count unread alerts since the installation of the device.
        public async Task<int> GetNotificationsCount()
        {
            try
            {
                Installation installation = await App.Database.GetInstallationDetailsAsync();
                if (installation == null)
                {
                    return 0;
                }
                var result = await App.Database.GetUnreadAlertsAsync(installation.created.ToUniversalTime());

                // A null result counts as zero, as do a missing installation and any exception.
                if (result != null)
                {
                    return result.Count();
                }
            }
            catch (Exception)
            {
            }
            return 0;
        }

        // Store the read state of an alert on the device.
        public async void UpdateAnAlert(Alert notification)
        {
            try
            {
                // Only the isRead column is written; the method is async void, so callers cannot
                // await it, and any exception is swallowed here.
                await App.Database.ExecuteAsync("UPDATE [Alert] SET isRead=? WHERE Id=?", notification.isRead, notification.id);
            }
            catch (Exception)
            {
            }
        }

    }
}
