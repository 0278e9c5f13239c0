/*
 * Sends a bug report to the "bugs.report" web method with the running platform, full build
 * version, location and message, and logs the raw reply.
 */
using GeoEngine;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WebAPI {
    public class Bugs {
        public static void Report (string location, string message, Action<bool> onDone = null) {
            string runtime = Application.platform.ToString();
            string version = Global.BuildSettings.VersionFull;

            Dictionary<string, string> data = new Dictionary<string, string>() {
                { "runtime", runtime },
                { "version", version },
                { "location", location},
                { "message", message}
            };

            Web.CallMethod("bugs.report", data, (string response) => {
                Debug.Log(response);
                // onDone may be null, and it receives true only for a reply of exactly "1".
                onDone?.Invoke(response == "1");
            });
        }
    }
}
