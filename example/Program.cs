/*
 * Runs the data layer once from end to end and reports each result to the console. It exits with 1
 * if the install fails and with 0 once every step finishes. Order matters: the device is saved
 * only after a successful install, and the lookup then searches by the MAC address of the first
 * connection added here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using BusinessObjects;
using Common;
using DataObjects;

namespace Example
{
    /// <summary>
    /// Does the part of the data layer's caller (the back-end service): installs a clean database, saves a device
    /// with two connections and credentials, finds it again by a connection, converts it to its VO, and parses a
    /// firmware web index.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            string errorMsg;
            // errorMsg is printed on both branches: as the failure reason, or after the success
            // line.
            if (!DBInstaller.InstallCleanDB("localhost", Environment.UserName, "Locksmith", "SQLEXPRESS", "Example", 1, "dbo", out errorMsg))
            {
                Console.WriteLine("Install failed: " + errorMsg);
                return 1;
            }
            Console.WriteLine("Installed database Locksmith: " + errorMsg);

            Device device = new Device("printer-1");
            device.AddOrMergeConnection(new Connection("001122334455", "192.0.2.10", "printer-1.example.invalid"), true, true, true);
            device.AddOrMergeConnection(new Connection("0011223344AA", "192.0.2.11", "printer-1b.example.invalid"), true, true, false);
            device.Credentials.AdminPassword = "admin-password";
            device.Credentials.SnmpV1GetCommunityName = "public";
            device.Save();

            // The probe connection carries only a MAC address, with an empty IP, which matches the
            // connMacAddress query mode.
            IList found = new DBSession().GetDeviceListViaConnection(new Connection("001122334455", string.Empty), DeviceQueryMode.connMacAddress);
            foreach (Device each in found)
            {
                DeviceVO vo = VOHelper.CreateDeviceVO(each);
                Console.WriteLine("Device " + vo.Name + " id " + vo.ID + " active connection " + vo.ActiveConnectionRefVO.ConnectionRefIPAddress);
                foreach (ConnectionVO connection in vo.ConnectionVOs)
                {
                    Console.WriteLine("  connection mac " + connection.MacAddress + " ip " + connection.IPAddress + " host " + connection.HostName);
                }
                // Prints only whether the admin password is non-empty, never its text.
                Console.WriteLine("  credentials: admin password set " + (vo.CredentialsVO.AdminPassword.Length > 0) + ", community " + vo.CredentialsVO.SnmpV1GetCommunityName);
            }

            List<FirmwareInfo> images;
            string lastModified;
            // The using block closes the file as soon as parsing ends; File.OpenRead throws if the
            // index file is missing from the base directory.
            using (Stream index = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "firmware-index.txt")))
            {
                FirmwareImageInfoFactory.CreateImagesFromWebIndexStream(index, FirmwareType.Unknown, out images, out lastModified);
            }
            // Both out parameters must be assigned by the factory call, so they can be read here
            // without initial values.
            Console.WriteLine("Firmware index of " + lastModified + ": " + images.Count + " images");
            foreach (FirmwareInfo image in images)
            {
                Console.WriteLine("  " + image.ImageType + " " + image.Name + " version " + image.Version + " date " + image.DateCode + " models " + image.SupportedModels);
            }
            return 0;
        }
    }
}
