// Replaces the Communication.ReaderConnectionSettings class of the microsensys.DevTools library, which can't be had:
// one reader connection, stored with the named profiles in ReaderConnectionSettings.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace microsensys.DevTools.Communication
{
    /// <summary>
    /// The settings of one reader connection. The current settings and the named profiles are
    /// stored in one XML file under the user's local application data.
    /// </summary>
    public class ReaderConnectionSettings
    {
        public byte AutoOff = 7;
        public uint Baudrate = 57600;
        public short InterfaceType = 1356;
        public short PortNumber = 1;
        public string PortPrefix = "COM";
        public short PortType = 4;
        public string ProfileName = "";
        public short ProtocolType = 3;
        public uint TagSystem = 2331;
        public bool IsPCanReader;
        public uint LocalPCanAddr;
        public uint RemotePCanAddr;
        public bool IsUdpReader;
        public bool IsTcpReader;
        public string LocalIpAddr = "";
        public int LocalPort;
        public string RemoteIpAddr = "";
        public int RemotePort;
        public byte I2C_Address = 0xC0;

        /// <summary>
        /// Stores this as the current settings and, when it has a profile name, as the profile of
        /// that name, replacing one stored under it.
        /// </summary>
        public void Save()
        {
            StoredSettings stored = Read();
            stored.Current = this;
            if (!String.IsNullOrEmpty(ProfileName))
            {
                int index = stored.Profiles.FindIndex(profile => profile.ProfileName == ProfileName);
                if (index >= 0)
                    stored.Profiles[index] = this;
                else
                    stored.Profiles.Add(this);
            }
            Write(stored);
        }

        /// <summary>
        /// The stored current settings, or the defaults when nothing is stored yet.
        /// </summary>
        public static ReaderConnectionSettings Load()
        {
            StoredSettings stored = Read();
            return stored.Current ?? new ReaderConnectionSettings();
        }

        /// <summary>
        /// The profile of exactly this name, or null when there is none.
        /// </summary>
        public static ReaderConnectionSettings LoadProfile(string _profileName)
        {
            return Read().Profiles.Find(profile => profile.ProfileName == _profileName);
        }

        /// <summary>
        /// The names of the stored profiles, in stored order.
        /// </summary>
        public static List<string> GetProfileNames()
        {
            return Read().Profiles.ConvertAll(profile => profile.ProfileName);
        }

        /// <summary>
        /// Removes the profile of this name. Throws when there is none.
        /// </summary>
        public static void DeleteProfile(string _profileName)
        {
            StoredSettings stored = Read();
            if (stored.Profiles.RemoveAll(profile => profile.ProfileName == _profileName) == 0)
                throw new ArgumentException("No profile is stored under the name '" + _profileName + "'");
            Write(stored);
        }

        /// <summary>
        /// True when every setting is equal in both.
        /// </summary>
        public static bool Equal(ReaderConnectionSettings _a, ReaderConnectionSettings _b)
        {
            if (_a == null || _b == null) return _a == _b;

            return _a.AutoOff == _b.AutoOff &&
                   _a.Baudrate == _b.Baudrate &&
                   _a.InterfaceType == _b.InterfaceType &&
                   _a.PortNumber == _b.PortNumber &&
                   _a.PortPrefix == _b.PortPrefix &&
                   _a.PortType == _b.PortType &&
                   _a.ProfileName == _b.ProfileName &&
                   _a.ProtocolType == _b.ProtocolType &&
                   _a.TagSystem == _b.TagSystem &&
                   _a.IsPCanReader == _b.IsPCanReader &&
                   _a.LocalPCanAddr == _b.LocalPCanAddr &&
                   _a.RemotePCanAddr == _b.RemotePCanAddr &&
                   _a.IsUdpReader == _b.IsUdpReader &&
                   _a.IsTcpReader == _b.IsTcpReader &&
                   _a.LocalIpAddr == _b.LocalIpAddr &&
                   _a.LocalPort == _b.LocalPort &&
                   _a.RemoteIpAddr == _b.RemoteIpAddr &&
                   _a.RemotePort == _b.RemotePort &&
                   _a.I2C_Address == _b.I2C_Address;
        }

        #region storage

        private static readonly XmlSerializer s_Serializer = new XmlSerializer(typeof(StoredSettings));

        private static string FilePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                    "DevTools", "ReaderConnectionSettings.xml");
            }
        }

        private static StoredSettings Read()
        {
            if (!File.Exists(FilePath))
                return new StoredSettings();

            using (FileStream stream = File.OpenRead(FilePath))
            {
                return (StoredSettings)s_Serializer.Deserialize(stream);
            }
        }

        private static void Write(StoredSettings _stored)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            using (FileStream stream = File.Create(FilePath))
            {
                s_Serializer.Serialize(stream, _stored);
            }
        }

        #endregion
    }

    /// <summary>
    /// The content of ReaderConnectionSettings.xml: the current settings and the saved profiles.
    /// </summary>
    public class StoredSettings
    {
        public ReaderConnectionSettings Current;
        public List<ReaderConnectionSettings> Profiles = new List<ReaderConnectionSettings>();
    }
}
