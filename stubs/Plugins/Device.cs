// Stand-ins for the splash video player (MediaPlayerCtrl: plays for its length in game time,
// then raises OnEnd) and Belsavel's DeviceUtils (device ids: the MAC address and machine id of
// this machine where it has them, else empty).
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public delegate void VideoEnd();
    public VideoEnd OnEnd;
    const float VideoLength = 2;
    float played;
    bool ended;

    void Update()
    {
        played += Time.deltaTime;
        if (ended || played < VideoLength) return;
        ended = true;
        Console.WriteLine("video: ended");
        if (OnEnd != null) OnEnd();
    }
}

namespace Belsavel.Core
{
    public class DeviceUtils
    {
        static DeviceUtils instance;
        public static DeviceUtils Instance { get { return instance ?? (instance = new DeviceUtils()); } }

        public string MacAddress { get; private set; }
        public string Asid { get; private set; }
        public string Idfa { get { return ""; } }
        public string Idfv { get { return ""; } }
        public string Adid { get { return ""; } }
        public string AdvertisingId { get { return ""; } }

        DeviceUtils()
        {
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.GetPhysicalAddress().GetAddressBytes().Length == 6);
            MacAddress = nic == null ? "" : string.Join(":", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
            Asid = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : "";
        }
    }
}
