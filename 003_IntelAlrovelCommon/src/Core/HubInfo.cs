/*
 * Describes a hub in a session: its identity, avatar, presenting flag, key/value hub keys, version
 * and OS data. It is marked serializable, writes its version through Newtonsoft's
 * VersionConverter, and prints a multi-line summary that only reports whether the avatar and hub
 * keys are present.
 */
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Display;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Intel.Alrovel.Common.Core
{
    [Serializable]
    public class HubInfo
    {
        /// <summary>
        /// Starts with an empty HubKeys collection so a new instance can take keys at once. The
        /// setter can still replace it with null.
        /// </summary>
        public HubInfo()
        {
            HubKeys = new Collection<KeyValuePair>();
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public AlrovelImage Avatar { get; set; }
        public bool IsPresenting { get; set; }
        public Collection<KeyValuePair> HubKeys { get; set; }

        /// <summary>
        /// VersionConverter writes the version as a string such as "1.2.3" and parses it back.
        /// </summary>
        [JsonConverter(typeof(VersionConverter))]
        public System.Version AlrovelVersion
        {
            get { return _alrovelVersion; }
            set { _alrovelVersion = value; }
        }

        public string OsVersion { get; set; }
        public Os Os { get; set; }
        public Guid SessionId { get; set; }

        private System.Version _alrovelVersion;

        /// <summary>
        /// The null check on HubKeys stops printing from throwing when the collection was set to
        /// null. A null Name or Email prints as empty text.
        /// </summary>
        public override string ToString()
        {
            var printedString = "HubInfo:" + Environment.NewLine;

            printedString +=
                $"{nameof(Id)}: {Id}{Environment.NewLine}" +
                "Name: " + Name + Environment.NewLine +
                $"{nameof(IsPresenting)}: {IsPresenting}{Environment.NewLine}" +
                "Email: " + Email + Environment.NewLine +
                $"Has {nameof(Avatar)}: {Avatar != null}{Environment.NewLine}" +
                $"Has {nameof(HubKeys)}: {HubKeys != null && HubKeys.Any()}{Environment.NewLine}" +
                "OsVersion: " + OsVersion + Environment.NewLine +
                $"{nameof(Os)}: {Os}{Environment.NewLine}" +
                $"{nameof(AlrovelVersion)}: {AlrovelVersion}{Environment.NewLine}" +
                $"{nameof(SessionId)}: {SessionId}{Environment.NewLine}";
            return printedString;
        }
    }
}
