using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Amazon EC2 synchronizer: one RDP entry per instance of the account's region (EC2's DescribeInstances,
    /// signed with AWS Signature Version 4), in the destination folder; entries of instances that are gone are moved
    /// to the mismatch folder, or deleted when none is set.
    /// </summary>
    public class EC2SyncDescriptor : SyncTypeDescriptor
    {
        public override SyncConnectionType ConnectionType => SyncConnectionType.EC2;

        public override string Name => "Amazon EC2";

        public override void Sync(SyncConnectionResult result, Connection connection)
        {
            var action = new SyncConnectionAction(connection);
            try
            {
                var settings = connection.Sync;
                var instances = DescribeInstances(settings);
                var source = connection.ID.ToString();
                var synced = ConnectionManager.Connections.Where(c => c.CreationSource == source).ToList();
                foreach (var instance in instances.Where(i => synced.All(c => c.QuickConnectValue != i.Item1)))
                {
                    var entry = ConnectionManager.CreateConnectionInstance(global::Daldevel.RemoteDesktopManager.ConnectionType.RDPConfigured);
                    entry.Name = instance.Item2;
                    entry.Host = instance.Item3;
                    entry.Group = settings.DestinationGroup;
                    entry.CreationSource = source;
                    entry.QuickConnectValue = instance.Item1;
                    action.NewConnections.Add(entry);
                }

                foreach (var entry in synced.Where(c => instances.All(i => i.Item1 != c.QuickConnectValue)))
                {
                    (string.IsNullOrEmpty(settings.EntryMismatchDestinationGroup) ? action.DeletedConnections : action.MovedConnections).Add(entry);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
            }
            finally
            {
                result.Complete(action);
            }
        }

        // The instances (id, name, host) of the region, or of the endpoint the settings name.
        private static List<Tuple<string, string, string>> DescribeInstances(SyncConnection settings)
        {
            var endpoint = new Uri(string.IsNullOrEmpty(settings.ServiceUrl) ? "https://ec2." + settings.Region + ".amazonaws.com/" : settings.ServiceUrl);
            const string query = "Action=DescribeInstances&Version=2016-11-15";
            var now = DateTime.UtcNow;
            var amzDate = now.ToString("yyyyMMddTHHmmssZ", CultureInfo.InvariantCulture);
            var date = now.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            var host = endpoint.IsDefaultPort ? endpoint.Host : endpoint.Host + ":" + endpoint.Port;
            var canonicalRequest = "GET\n/\n" + query + "\nhost:" + host + "\nx-amz-date:" + amzDate + "\n\nhost;x-amz-date\n" + Hex(SHA256.Create().ComputeHash(new byte[0]));
            var scope = date + "/" + settings.Region + "/ec2/aws4_request";
            var stringToSign = "AWS4-HMAC-SHA256\n" + amzDate + "\n" + scope + "\n" + Hex(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(canonicalRequest)));
            var key = Encoding.UTF8.GetBytes("AWS4" + settings.SecretKey);
            foreach (var part in new[] { date, settings.Region, "ec2", "aws4_request" })
            {
                key = new HMACSHA256(key).ComputeHash(Encoding.UTF8.GetBytes(part));
            }

            using (var client = new WebClient())
            {
                client.Headers["x-amz-date"] = amzDate;
                client.Headers[HttpRequestHeader.Authorization] = "AWS4-HMAC-SHA256 Credential=" + settings.AccessKey + "/" + scope
                    + ", SignedHeaders=host;x-amz-date, Signature=" + Hex(new HMACSHA256(key).ComputeHash(Encoding.UTF8.GetBytes(stringToSign)));
                var answer = XDocument.Parse(client.DownloadString(new Uri(endpoint, "/?" + query)));
                return answer.Descendants().Where(e => e.Name.LocalName == "instancesSet").SelectMany(e => e.Elements()).Select(item =>
                {
                    Func<string, string> value = name => item.Elements().FirstOrDefault(e => e.Name.LocalName == name)?.Value;
                    var id = value("instanceId");
                    var name = item.Descendants().Where(e => e.Name.LocalName == "item" && e.Elements().Any(k => k.Name.LocalName == "key" && k.Value == "Name"))
                        .Select(e => e.Elements().First(v => v.Name.LocalName == "value").Value).FirstOrDefault();
                    return Tuple.Create(id, name ?? id, string.IsNullOrEmpty(value("dnsName")) ? value("privateIpAddress") : value("dnsName"));
                }).ToList();
            }
        }

        private static string Hex(byte[] bytes)
        {
            return string.Concat(bytes.Select(b => b.ToString("x2")));
        }
    }
}
