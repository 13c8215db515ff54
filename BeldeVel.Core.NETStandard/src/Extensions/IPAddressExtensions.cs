/*
 * Does subnet arithmetic on IPAddress values: network and broadcast addresses by combining address
 * and mask bytes bit by bit, IPv4 masks from prefix lengths, and subnet membership tests.
 * IsInSubnet splits an "address/prefix" string with GetSubnetAndMaskFromCIDR, which turns the
 * prefix into a dotted mask through GetSubnetMaskFromNetmask. IsInSameSubnet then reduces both
 * addresses with GetNetworkAddress and compares the results. Because the CIDR path always builds
 * an IPv4 mask, an IPv6 address on that path reaches the length-mismatch ArgumentException in
 * GetNetworkAddress. No state is shared between calls.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace BeldeVel.Core.NETStandard.Extensions;

public static class IPAddressExtensions
{
   public static IPAddress GetBroadcastAddress(this IPAddress address, IPAddress subnetMask)
   {
      // GetAddressBytes yields bytes in network order, so index 0 is the most significant byte and
      // the mask's leading ones line up with it.
      byte[] ipAddressBytes = address.GetAddressBytes();
      byte[] subnetMaskBytes = subnetMask.GetAddressBytes();

      // Address and mask must come from the same family (4 bytes for IPv4, 16 for IPv6), because
      // the loops below pair their bytes by index.
      if (ipAddressBytes.Length != subnetMaskBytes.Length)
      {
         throw new ArgumentException("Lengths of IP address and subnet mask do not match.");
      }

      byte[] broadcastAddress = new byte[ipAddressBytes.Length];

      for (int i = 0; i < broadcastAddress.Length; i++)
      {
         broadcastAddress[i] = (byte)(ipAddressBytes[i] | (subnetMaskBytes[i] ^ 255));
      }

      // A 4-byte array builds an IPv4 address and a 16-byte array an IPv6 one, so the result keeps
      // the input's family.
      return new IPAddress(broadcastAddress);
   }

   public static IPAddress GetNetworkAddress(this IPAddress address, IPAddress subnetMask)
   {
      byte[] ipAddressBytes = address.GetAddressBytes();
      byte[] subnetMaskBytes = subnetMask.GetAddressBytes();

      if (ipAddressBytes.Length != subnetMaskBytes.Length)
      {
         throw new ArgumentException("Lengths of IP address and subnet mask do not match.");
      }

      byte[] broadcastAddress = new byte[ipAddressBytes.Length];

      for (int i = 0; i < broadcastAddress.Length; i++)
      {
         broadcastAddress[i] = (byte)(ipAddressBytes[i] & (subnetMaskBytes[i]));
      }

      return new IPAddress(broadcastAddress);
   }

   public static IPAddress GetSubnetMaskFromNetmask(int input)
   {
      // A prefix of 0 is rejected along with anything above 32, so after this check every switch
      // case below assigns Subnet and Parse never receives null.
      if (input < 1 || input > 32)
      {
         throw new ArgumentException("Input must be between 1 and 32 inclusive.");
      }

      string Subnet = null;

      switch (input)
      {
         case 1:
            Subnet = "128.0.0.0";
            break;

         case 2:
            Subnet = "192.0.0.0";
            break;

         case 3:
            Subnet = "224.0.0.0";
            break;

         case 4:
            Subnet = "240.0.0.0";
            break;

         case 5:
            Subnet = "248.0.0.0";
            break;

         case 6:
            Subnet = "252.0.0.0";
            break;

         case 7:
            Subnet = "254.0.0.0";
            break;

         case 8:
            Subnet = "255.0.0.0";
            break;

         case 9:
            Subnet = "255.128.0.0";
            break;

         case 10:
            Subnet = "255.192.0.0";
            break;

         case 11:
            Subnet = "255.224.0.0";
            break;

         case 12:
            Subnet = "255.240.0.0";
            break;

         case 13:
            Subnet = "255.248.0.0";
            break;

         case 14:
            Subnet = "255.252.0.0";
            break;

         case 15:
            Subnet = "255.254.0.0";
            break;

         case 16:
            Subnet = "255.255.0.0";
            break;

         case 17:
            Subnet = "255.255.128.0";
            break;

         case 18:
            Subnet = "255.255.192.0";
            break;

         case 19:
            Subnet = "255.255.224.0";
            break;

         case 20:
            Subnet = "255.255.240.0";
            break;

         case 21:
            Subnet = "255.255.248.0";
            break;

         case 22:
            Subnet = "255.255.252.0";
            break;

         case 23:
            Subnet = "255.255.254.0";
            break;

         case 24:
            Subnet = "255.255.255.0";
            break;

         case 25:
            Subnet = "255.255.255.128";
            break;

         case 26:
            Subnet = "255.255.255.192";
            break;

         case 27:
            Subnet = "255.255.255.224";
            break;

         case 28:
            Subnet = "255.255.255.240";
            break;

         case 29:
            Subnet = "255.255.255.248";
            break;

         case 30:
            Subnet = "255.255.255.252";
            break;

         case 31:
            Subnet = "255.255.255.254";
            break;

         case 32:
            Subnet = "255.255.255.255";
            break;
      }

      return IPAddress.Parse(Subnet);
   }

   /// <summary>
   /// The extension receiver is address2 and the first argument is the other address; both are
   /// reduced with the same mask and their network addresses are compared.
   /// </summary>
   public static bool IsInSameSubnet(this IPAddress address2, IPAddress address, IPAddress subnetMask)
   {
      var network1 = address.GetNetworkAddress(subnetMask);
      var network2 = address2.GetNetworkAddress(subnetMask);

      // Equals compares address values, not references, so two separately built network addresses
      // compare equal when their bytes match.
      return network1.Equals(network2);
   }

   public static bool IsInSubnet(this IPAddress address, string subnetCidr)
   {
      var tuple = GetSubnetAndMaskFromCIDR(subnetCidr);

      return address.IsInSameSubnet(tuple.Item1, tuple.Item2);
   }

   public static Tuple<IPAddress, IPAddress> GetSubnetAndMaskFromCIDR(string subnetCidr)
   {
      // Without a '/' the split[1] access throws IndexOutOfRangeException; anything after a second
      // '/' is ignored, and invalid address or number text makes Parse throw FormatException.
      var split = subnetCidr.Split('/');

      // The first segment may hold IPv6 text, but the mask built from the prefix is always IPv4.
      var networkAddress = IPAddress.Parse(split[0]);
      var subnetMask = GetSubnetMaskFromNetmask(int.Parse(split[1]));

      return new Tuple<IPAddress, IPAddress>(networkAddress, subnetMask);
   }
}
