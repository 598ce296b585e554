/*
 * Tests for account handling: saving and loading the account list as XML, checking a connection
 * against the emulator, loading the Blobs, Queues and Tables nodes, building an account SAS, and
 * the toolbar flags that follow the selected tree node. Each test takes the UiThread fixture and
 * loads nodes with ui.Load. The Storage helper supplies the account, the connection strings and
 * unique names.
 */
using System.IO;
using System.Linq;
using AzureStorageManager.ViewModels;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Auth;
using Microsoft.WindowsAzure.Storage.Blob;
using Xunit;

namespace AzureStorageManager.Tests
{
    /// <summary>
    /// Tests in the UI collection share the UiThread fixture, and xUnit runs the tests of one
    /// collection one after another, not in parallel.
    /// </summary>
    [Collection("UI")]
    public class AccountTests
    {
        private readonly UiThread ui;

        public AccountTests(UiThread ui)
        {
            this.ui = ui;
        }

        [Fact]
        public void SavedAccountListLoadsBackAndOtherFilesAreRefused()
        {
            var saved = new MainViewModel();
            saved.Folders.Add(new StorageViewModel { StorageAccount = new StorageAccountViewModel { StorageName = "one", StorageKey = "a2V5", Https = true } });
            saved.Folders.Add(new StorageViewModel { StorageAccount = new StorageAccountViewModel { StorageName = "two", StorageKey = "b3RoZXI=", IsAzureChina = true } });
            // GetTempFileName creates an empty file and SaveAsXml writes over it; the same path is
            // reused below for a file that is not an account list.
            var file = Path.GetTempFileName();
            saved.SaveAsXml(file);

            var loaded = new MainViewModel();
            // The keys must come back as the same strings that were saved. The two accounts carry
            // opposite Https and IsAzureChina flags, so a swapped or dropped flag shows.
            Assert.True(loaded.LoadFromXml(file));
            var accounts = loaded.Folders.Cast<StorageViewModel>().Select(s => s.StorageAccount).ToList();
            Assert.Equal(new[] { "one", "two" }, accounts.Select(a => a.StorageName));
            Assert.Equal(new[] { "a2V5", "b3RoZXI=" }, accounts.Select(a => a.StorageKey));
            Assert.True(accounts[0].Https && !accounts[0].IsAzureChina);
            Assert.True(accounts[1].IsAzureChina && !accounts[1].Https);

            File.WriteAllText(file, "<html><body>not an account list</body></html>");
            // LoadFromXml must return false, not throw, both for a readable file that is not an
            // account list and for a path with no file.
            Assert.False(new MainViewModel().LoadFromXml(file));
            Assert.False(new MainViewModel().LoadFromXml(file + ".missing"));
            File.Delete(file);
        }

        [Fact]
        public void VerifyConnectionAcceptsTheEmulatorAndRejectsAWrongKey()
        {
            var good = new StorageAccountViewModel { StorageName = Storage.AccountName, StorageConnectionString = Storage.ConnectionString() };
            // .Result blocks until the check ends. Success leaves VerifyMessage empty, while the
            // wrong key must leave a non-empty message.
            Assert.True(good.VerifyConnectionAsync().Result);
            Assert.Equal(string.Empty, good.VerifyMessage);

            var bad = new StorageAccountViewModel { StorageName = Storage.AccountName, StorageConnectionString = Storage.ConnectionString("d3Jvbmcga2V5IHdyb25nIGtleQ==") };
            Assert.False(bad.VerifyConnectionAsync().Result);
            Assert.False(string.IsNullOrEmpty(bad.VerifyMessage));
        }

        [Fact]
        public void AccountNodesListContainersQueuesAndTables()
        {
            var container = Storage.NewName("browse");
            Storage.Account.CreateCloudBlobClient().GetContainerReference(container).Create();
            Storage.Account.CreateCloudQueueClient().GetQueueReference(container).Create();
            Storage.Account.CreateCloudTableClient().GetTableReference(container).Create();

            var storage = Storage.AddAccount();
            // Every storage type but Files is loaded in turn. Each must list the new container,
            // queue or table by its name, and its FolderCount must equal the number of folders
            // loaded.
            foreach (var type in storage.StorageTypes.Where(t => !(t is FilesViewModel)))
            {
                ui.Load(type);
                Assert.Contains(type.Folders, f => f.Name == container);
                Assert.Equal(type.Folders.Count, type.FolderCount);
            }

            // A key that is no key at all leaves the node unloaded, so selecting it tries again.
            var broken = new StorageViewModel { StorageAccount = new StorageAccountViewModel { StorageName = "broken", StorageConnectionString = Storage.ConnectionString("not a key") } };
            var brokenBlobs = broken.StorageTypes.OfType<BlobsViewModel>().Single();
            ui.Load(brokenBlobs);
            Assert.False(brokenBlobs.IsLoaded);
        }

        [Fact]
        public void AccountSasListsContainers()
        {
            var storage = Storage.AddAccount();
            var properties = storage.Properties;
            properties.HttpsOrHttp = true;
            properties.HttpsOnly = false;
            // The last octet, 300, is above 255, so the address does not parse and generation
            // throws ArgumentException; clearing it lets the token be built.
            properties.StartIPAddress = "10.0.0.300";
            Assert.Throws<System.ArgumentException>(() => properties.GenerateUriWithSAS());
            properties.StartIPAddress = null;
            properties.GenerateUriWithSAS();

            Assert.StartsWith("?", properties.UriWithSASToken);
            // No spr= parameter means the token is not limited to one protocol. The token is then
            // passed as it stands to the credentials of a new blob client.
            Assert.DoesNotContain("spr=", properties.UriWithSASToken);
            var client = new CloudBlobClient(Storage.Account.BlobEndpoint, new StorageCredentials(properties.UriWithSASToken));
            Assert.NotNull(client.ListContainersSegmented(null).Results);

            // The default token lists only: creating a container is refused.
            var error = Assert.Throws<StorageException>(() => client.GetContainerReference(Storage.NewName("sas")).Create());
            Assert.Equal(403, error.RequestInformation.HttpStatusCode);
        }

        [Fact]
        public void ToolbarFlagsFollowTheSelectedNode()
        {
            var main = new MainViewModel();
            var raised = new System.Collections.Generic.List<string>();
            main.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            var storage = new StorageViewModel { StorageAccount = new StorageAccountViewModel { StorageName = "flags" } };
            // Each letter stands for one flag, in the order New, Delete, Remove, Property,
            // Download, Open, with a dash where the flag is false. With nothing selected only Open
            // is set; an account node gives Remove and Property.
            var flags = new System.Func<string>(() => string.Concat(
                main.CanNew ? "N" : "-", main.CanDelete ? "D" : "-", main.CanRemove ? "R" : "-",
                main.CanProperty ? "P" : "-", main.CanDownload ? "W" : "-", main.CanOpen ? "O" : "-"));

            Assert.Equal("-----O", flags());
            main.SelectedFolder = storage;
            Assert.Equal("--RP--", flags());
            main.SelectedFolder = storage.StorageTypes.OfType<BlobsViewModel>().Single();
            Assert.Equal("N-----", flags());
            main.SelectedFolder = new ContainerViewModel();
            Assert.Equal("-D-PW-", flags());
            // Selecting a container must also raise PropertyChanged for CanPaste, so paste
            // bindings update with the selection.
            Assert.Contains("CanPaste", raised);
            main.SelectedFolder = new DirectoryViewModel();
            Assert.Equal("-D--W-", flags());
            main.SelectedFolder = new QueueViewModel();
            Assert.Equal("-D-P--", flags());
            main.SelectedFolder = new TableViewModel();
            Assert.Equal("-D-P--", flags());
        }
    }
}
