/*
 * Static wrappers over the clan web methods. Each packs its arguments into a string dictionary,
 * calls Web.CallMethod with a method name and reports the reply through callbacks. Create, Edit
 * and Get share ParseClan to turn the reply into one ClanEntity, and GetTop parses an array.
 * Delete and SetDescription treat a reply of "1" as success.
 */
using WebAPI;
using BuilderCraft;
using GeoEngine;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WebAPI {
    public class Clans {
        public static void Create (string title, string short_title, string description, string color, Action<ClanEntity> OnDone, Action<string> OnError) {
            Dictionary<string, string> data = new Dictionary<string, string>() {
                { "title", title },
                { "short_title", short_title },
                { "description", description },
                { "color", color }
            };

            Web.CallMethod("clans.create", data, (string response) => {
                ParseClan(response, OnDone, OnError);
            });
        }

        /// <summary>
        /// Sends the clan's ID with every new field; the passed ClanEntity is not changed, so
        /// callers should use the one given to OnDone.
        /// </summary>
        public static void Edit(ClanEntity clan, string title, string short_title, string description, string color, Action<ClanEntity> OnDone, Action<string> OnError) {
            Dictionary<string, string> data = new Dictionary<string, string>() {
                { "clan_id", clan.ID.ToString() },
                { "title", title },
                { "short_title", short_title },
                { "description", description },
                { "color", color }
            };

            Web.CallMethod("clans.edit", data, (string response) => {
                ParseClan(response, OnDone, OnError);
            });
        }

        public static void Get(int id, Action<ClanEntity> OnDone, Action<string> OnError) {
            Dictionary<string, string> data = new Dictionary<string, string>() {
                { "clan_id", id.ToString()}
            };

            Web.CallMethod("clans.get", data, (string response) => {
                ParseClan(response, OnDone, OnError);
            });
        }

        public static void Delete(ClanEntity clan, Action<bool> OnDone) {
            Dictionary<string, string> data = new Dictionary<string, string>() {
                { "clan_id", clan.ID.ToString()}
            };

            // Any reply other than exactly "1", including error text, reports false.
            Web.CallMethod("clans.delete", data, (string response) => {
                OnDone?.Invoke(response == "1");
            });
        }

        /// <summary>
        /// count and offset select a page of results. If the reply cannot be parsed as an array, it
        /// is logged with the exception and handed raw to onError.
        /// </summary>
        public static void GetTop(int count, int offset, Action<ClanEntity[]> onDone, Action<string> onError = null) {
            Dictionary<string, string> data = new Dictionary<string, string>() {
                { "count", count.ToString() },
                { "offset", offset.ToString() }
            };

            Web.CallMethod("clans.getTop", data, (string response) => {
                try {
                    var clans = JsonHelper.ParseArray<ClanEntity>(response);
                    onDone?.Invoke(clans);
                } catch (Exception e) {
                    Debug.Log(response);
                    Debug.Log(e);
                    onError?.Invoke(response);
                }
            });
        }

        public static void SetDescription (ClanEntity clan, string text,  Action<bool> onResponse, Action<string> onError = null) {
            // While another web call is busy, this returns without sending anything and without
            // invoking either callback.
            if (Web.IsBusy) return;
            Dictionary<string, string> data = new Dictionary<string, string>() {
                { "ClanID", clan.ID.ToString() },
                { "Text", text}
            };

            Web.CallMethod("clans.setDescription", data, (string response) => {
                try {
                    // A numeric reply other than 1, such as 0, gives false and leaves Description
                    // unchanged. A non-numeric reply makes int.Parse throw, which sends the
                    // exception type name and the reply to onError.
                    bool status = int.Parse(response) == 1;
                    if (status) clan.Description = text;
                    onResponse?.Invoke(status);
                } catch (Exception e) {
                    onError?.Invoke($"{ e.GetType().Name }: { response }");
                }
            });
        }

        // Internal
        internal static void ParseClan(string data, Action<ClanEntity> OnDone, Action<string> OnError) {
            // Any exception during deserialisation passes the raw reply to OnError instead of
            // OnDone.
            try {
                var entity = JsonUtility.FromJson<ClanEntity>(data);
                OnDone?.Invoke(entity);
            } catch {
                OnError?.Invoke(data);
            }
        }
    }
}
