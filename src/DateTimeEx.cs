/*
 * Asks a time server over UDP port 123 for the current time. It turns the whole seconds in the
 * reply into a DateTime, then shifts that value by a fixed nine hours regardless of the machine's
 * time zone.
 */
using UnityEngine;
using System.Net;
using System.Net.Sockets;
using System;

namespace MelmeRa {
    public class DateTimeEx {
        private static DateTime NetworkNow(string hostname = "time.windows.com") {
            UdpClient client;
            IPEndPoint remoteEP = new IPEndPoint(IPAddress.Any, 0);
            client = new UdpClient(remoteEP);

            Byte[] sendBytes = new Byte[48];
            sendBytes[0] = 0xE3;
            sendBytes[1] = 0;
            sendBytes[2] = 6;
            sendBytes[3] = 0xEC;
            client.Send(sendBytes, sendBytes.GetLength(0), hostname, 123);
            // Receive blocks until a datagram arrives, since no timeout is set on the client.
            Byte[] receiveBytes = client.Receive(ref remoteEP);
            long intPart;

            const byte serverReplyTime = 40;
            var intPart1 = (long)receiveBytes[serverReplyTime];
            var intPart2 = (long)receiveBytes[serverReplyTime + 1];
            var intPart3 = (long)receiveBytes[serverReplyTime + 2];
            var intPart4 = (long)receiveBytes[serverReplyTime + 3];
            // The four bytes at offset 40 are joined big-endian into a long, so a top byte of 0x80
            // yields 2147483648 instead of a negative value. Fractional seconds are not read.
            intPart = ((intPart1 << 24) | (intPart2 << 16) | (intPart3 << 8) | intPart4);

            var dt = new DateTime(1900, 1, 1);
            dt = dt.AddSeconds(intPart);
            dt = dt.AddHours(9);

            return dt;
        }
    }
}
