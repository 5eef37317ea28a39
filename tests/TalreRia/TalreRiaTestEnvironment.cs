using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using CatalogStandIn;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using TalreRia;
using TalreRia.Managers;
using Xunit;

namespace Security.Tests.TalreRia
{
    // What the TalreRia tests share, set up once for the run: the web catalog stand-in, which
    // CCWebApiManager reaches through TALRERIA_CATALOG_URL (CatalogClient); GlobalVariable's
    // ProgramData and program folders in the temp folder; and the tool stand-ins in the tool
    // folders, as the programs copy them there.
    public class TalreRiaTestEnvironment
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "Security.Tests.TalreRia." + Environment.ProcessId);
        public static readonly CatalogServer Catalog = Start();

        private static CatalogServer Start()
        {
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Directory.Delete(Root, true);
            GlobalVariable.programDataPath = Path.Combine(Root, "ProgramData");
            GlobalVariable.AppFolder = Path.Combine(Root, "App");
            Directory.CreateDirectory(GlobalVariable.AppDataFolder);
            Directory.CreateDirectory(GlobalVariable.AppFolder);

            string tools = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(tools, "stubs", "tools")))
            {
                tools = Path.GetDirectoryName(tools);
            }
            foreach (string folder in new[] { GlobalVariable.BaselineToolFolder, GlobalVariable.ActFolder, GlobalVariable.ActguiFolder })
            {
                Utility.CopyFolder(Path.Combine(tools, "stubs", "tools"), folder, true);
            }

            CatalogServer server = new CatalogServer();
            server.Start();
            return server;
        }

        // Points TALRERIA_CATALOG_URL at this run's catalog stand-in just before the manager reads it.
        public static CCWebApiManager CatalogClient()
        {
            Environment.SetEnvironmentVariable("TALRERIA_CATALOG_URL", Catalog.BaseUrl);
            return new CCWebApiManager();
        }

        public TalreRiaTestEnvironment()
        {
            _ = Catalog;
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        // A new RSA private key in PEM (PKCS#8, encrypted when a password is given) and its public key.
        public static (string File, string PublicKey) Key(string password = null)
        {
            string file = Path.Combine(NewFolder(), "key.pem");
            using (RSA rsa = RSA.Create(2048))
            {
                File.WriteAllText(file, password == null ? rsa.ExportPkcs8PrivateKeyPem()
                    : rsa.ExportEncryptedPkcs8PrivateKeyPem(password, new PbeParameters(PbeEncryptionAlgorithm.Aes256Cbc, HashAlgorithmName.SHA256, 10000)));
                return (file, rsa.ExportSubjectPublicKeyInfoPem());
            }
        }

        // The collections a baseline is assigned to on the SCCM stand-in's site of this machine.
        public static List<string> Assignments(string baselineName)
        {
            return Site().QueryProcessor.ExecuteQuery($"SELECT * FROM SMS_BaselineAssignment WHERE AssignmentName = '{baselineName}'")
                .Cast<IResultObject>().Select(a => a["TargetCollectionID"].StringValue).ToList();
        }

        // A deployment made before, as the console makes one.
        public static void Assign(string baselineName, string collectionId)
        {
            IResultObject assignment = Site().CreateInstance("SMS_BaselineAssignment");
            assignment["AssignmentName"].StringValue = baselineName;
            assignment["TargetCollectionID"].StringValue = collectionId;
            assignment.Put();
        }

        private static WqlConnectionManager Site()
        {
            var site = new WqlConnectionManager(new SmsNamedValuesDictionary());
            site.Connect(Environment.MachineName);
            return site;
        }
    }

    [CollectionDefinition("TalreRia")]
    public class TalreRiaCollection : ICollectionFixture<TalreRiaTestEnvironment>
    {
    }
}
