/*
 * Integration tests that drive the file-share view models against the local storage services
 * through the shared UiThread fixture. Each test builds a fresh share with NewShare using the
 * storage SDK directly. It loads the matching tree node through Node, and Docs for the docs
 * directory, then runs a job or a properties view model. It checks the result twice: once against
 * the service with SDK calls, and once against the view-model collections. Upload and download
 * tests use LocalFolder for scratch folders under the temp path. Paste goes through the global
 * clipboard and selected folder, then waits for the newest job in the main job list to finish.
 */
using System.IO;
using System.Linq;
using AzureStorageManager.Constants;
using AzureStorageManager.Enums;
using AzureStorageManager.ViewModels;
using AzureStorageManager.ViewModels.Files;
using AzureStorageManager.ViewModels.Jobs;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.File;
using Xunit;

namespace AzureStorageManager.Tests
{
    /// <summary>
    /// Joining the "UI" collection makes xUnit run these tests one after another with the other
    /// classes of that collection. That matters because they change global state such as
    /// GlobalConstants.FilesPerFetch, ViewModelLocator.Main and the clipboard.
    /// </summary>
    [Collection("UI")]
    public class FileTests
    {
        private readonly UiThread ui;
        private readonly StorageViewModel storage;
        private readonly FilesViewModel files;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test adds its own account node to
        /// ViewModelLocator.Main.Folders; Single throws unless that node has exactly one
        /// FilesViewModel among its storage types.
        /// </summary>
        public FileTests(UiThread ui)
        {
            this.ui = ui;
            storage = Storage.AddAccount();
            files = storage.StorageTypes.OfType<FilesViewModel>().Single();
        }

        /// <summary>
        /// A share holding top.txt and docs/ with a.txt and sub/b.txt.
        /// </summary>
        private static CloudFileShare NewShare()
        {
            // NewName adds a random suffix, so every test works on its own share and never sees
            // another test's files.
            var share = Storage.Account.CreateCloudFileClient().GetShareReference(Storage.NewName("share"));
            share.Create();
            var root = share.GetRootDirectoryReference();
            root.GetFileReference("top.txt").UploadText("top");
            var docs = root.GetDirectoryReference("docs");
            // The directory is created before anything is uploaded into it, because a file share
            // needs a file's parent directory to exist.
            docs.Create();
            docs.GetFileReference("a.txt").UploadText("a");
            docs.GetDirectoryReference("sub").Create();
            docs.GetDirectoryReference("sub").GetFileReference("b.txt").UploadText("b");
            return share;
        }

        /// <summary>
        /// Loads the files root first so the new share is listed, then loads the share node so its
        /// Files and Directories hold the root entries; Single fails if the share is missing or
        /// listed twice.
        /// </summary>
        private ShareViewModel Node(CloudFileShare share)
        {
            ui.Load(files);
            var node = files.Shares.Single(s => s.Name == share.Name);
            ui.Load(node);
            return node;
        }

        /// <summary>
        /// Expects a share node already loaded by Node, so that docs is among its Directories.
        /// </summary>
        private FileDirectoryViewModel Docs(ShareViewModel share)
        {
            var docs = share.Directories.Single(d => d.Name == "docs");
            ui.Load(docs);
            return docs;
        }

        private static string LocalFolder()
        {
            // Each call makes a new, uniquely named folder under the temp path and returns its
            // full path.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Storage.NewName("files"))).FullName;
        }

        [Fact]
        public void SharesListTheirDirectoriesAndFilesPageByPage()
        {
            var share = NewShare();
            var node = Node(share);
            // The root holds one file, top.txt; docs is a directory, so it is not counted among
            // Files.
            Assert.Equal("top.txt", node.Files.Single().Name);
            var docs = Docs(node);
            Assert.Equal("a.txt", docs.Files.Single().Name);
            Assert.Equal("sub", docs.Directories.Single().Name);

            // FilesPerFetch is a static shared by every listing, so it is saved here and restored
            // in finally; left at 1, it would page later tests' listings one item at a time.
            var pageSize = GlobalConstants.FilesPerFetch;
            GlobalConstants.FilesPerFetch = 1;
            try
            {
                // With one item per fetch, docs' two entries split over two pages: the first holds
                // a.txt and offers a next page, the second holds only the sub directory and has no
                // page after it.
                docs.FirstPage();
                Assert.Equal("a.txt", docs.Files.Single().Name);
                Assert.True(docs.CanNextPage);
                docs.NextPage();
                Assert.Empty(docs.Files);
                Assert.Equal("sub", docs.Directories.Single().Name);
                Assert.False(docs.CanNextPage);
            }
            finally
            {
                GlobalConstants.FilesPerFetch = pageSize;
            }
        }

        [Fact]
        public void NewShareHasItsQuotaAndDeletedShareLeavesTheTree()
        {
            ui.Load(files);
            var name = Storage.NewName("made");

            // The ShareSize of 5 is expected to come back from the service as the share's quota,
            // read after FetchAttributes.
            Assert.Equal(JobStatuses.Completed, ui.Run(new JobCreateShareViewModel { Files = files, ShareName = name, ShareSize = 5 }).Status);
            var share = Storage.Account.CreateCloudFileClient().GetShareReference(name);
            share.FetchAttributes();
            Assert.Equal(5, share.Properties.Quota);
            var node = files.Shares.Single(s => s.Name == name);

            // Deleting the share must remove it from the service and also drop its node from
            // files.Shares, so the tree no longer shows it.
            Assert.Equal(JobStatuses.Completed, ui.Run(new JobDeleteShareViewModel { Share = node }).Status);
            Assert.False(share.Exists());
            Assert.DoesNotContain(node, files.Shares);
        }

        [Fact]
        public void NewDirectoryAppearsAndForcedDeleteTakesItsContent()
        {
            var share = NewShare();
            var node = Node(share);

            Assert.Equal(JobStatuses.Completed, ui.Run(new JobCreateDirectoryViewModel { Directory = node, DirectoryName = "fresh" }).Status);
            Assert.True(share.GetRootDirectoryReference().GetDirectoryReference("fresh").Exists());
            Assert.Contains(node.Directories, d => d.Name == "fresh");

            var docs = node.Directories.Single(d => d.Name == "docs");
            // Force is set because docs is not empty: it still holds a.txt and sub/b.txt, and both
            // go with it.
            Assert.Equal(JobStatuses.Completed, ui.Run(new JobDeleteDirectoryViewModel { Directory = docs, Force = true }).Status);
            Assert.False(share.GetRootDirectoryReference().GetDirectoryReference("docs").Exists());
            Assert.DoesNotContain(docs, node.Directories);
        }

        [Fact]
        public void SharePropertiesShowQuotaUsageAndSaveMetadataAndPolicies()
        {
            var share = NewShare();
            // The quota is set through the SDK before the node loads, so the properties view must
            // read 7 back from the service rather than use a default.
            share.Properties.Quota = 7;
            share.SetProperties();
            var props = Node(share).Properties;
            ui.Load(props);
            Assert.Equal(7, props.Quota);
            // The three files hold five bytes in all ("top", "a", "b"), yet Usage is expected to
            // be 1.
            Assert.Equal(1, props.Usage);
            Assert.Contains(props.Properties, p => p.Name == "ETag" && p.Value != null);
            Assert.Contains(share.Name, props.NetUseCommands);

            // AddMetadata changes a bound collection, so it runs on the UI thread; the new row's
            // key is expected to be Key1, as the check below reads it.
            ui.Invoke(() => props.AddMetadata());
            props.Metadata.Single().Value = "blue";
            // UpdateMetadata returns a Task; Wait blocks until the service has the value, and
            // FetchAttributes then reads it back into the SDK object.
            props.UpdateMetadata().Wait();
            share.FetchAttributes();
            Assert.Equal("blue", share.Metadata["Key1"]);

            ui.Invoke(() => props.AddSharedAccessPolicy());
            props.SharedAccessPolicies.Single().Permissions = SharedAccessFilePermissions.Read | SharedAccessFilePermissions.Write;
            props.UpdateSharedAccessPoliciesAsync().Wait();
            var stored = share.GetPermissions().SharedAccessPolicies.Single();
            Assert.Equal(SharedAccessFilePermissions.Read | SharedAccessFilePermissions.Write, stored.Value.Permissions);

            // A new policy's key stays unique after a row is deleted from the list.
            ui.Invoke(() =>
            {
                props.AddSharedAccessPolicy();
                props.SharedAccessPolicies.RemoveAt(0);
                props.AddSharedAccessPolicy();
            });
            // Trace: the saved policy plus one add makes two rows, RemoveAt(0) drops the saved
            // one, and the second add makes two again. Two distinct keys show the newest key did
            // not repeat the surviving row's key.
            Assert.Equal(2, props.SharedAccessPolicies.Select(p => p.Key).Distinct().Count());

            // The properties are loaded again after the policy edits, before the SAS URL is built.
            ui.Load(props);
            props.HttpsOrHttp = true;
            props.HttpsOnly = false;
            // 300 is out of range for an IPv4 octet (at most 255), so building the token must
            // throw ArgumentException; clearing the address lets the next call succeed.
            props.StartIPAddress = "10.0.0.300";
            Assert.Throws<System.ArgumentException>(() => props.GenerateUrlWithSASToken());
            props.StartIPAddress = null;
            props.GenerateUrlWithSASToken();
            // sp=rl asks for read and list. With HttpsOnly off, the token is expected to carry no
            // spr (signed protocol) parameter.
            Assert.StartsWith(share.Uri + "?", props.UriWithSASToken);
            Assert.Contains("sp=rl", props.UriWithSASToken);
            Assert.DoesNotContain("spr=", props.UriWithSASToken);
        }

        [Fact]
        public void DirectoryPropertiesShowItsAttributes()
        {
            var share = NewShare();
            var docs = share.GetRootDirectoryReference().GetDirectoryReference("docs");
            docs.Metadata["kind"] = "papers";
            docs.SetMetadata();

            // The properties view model is built directly from the docs node rather than taken
            // from a Properties member.
            var props = new DirectoryPropertiesViewModel(Node(share).Directories.Single(d => d.Name == "docs"));
            ui.Load(props);

            // The metadata was set through the SDK before loading, so finding "kind" here shows
            // the view reads directory metadata from the service.
            Assert.Contains(props.Properties, p => p.Name == "ETag" && p.Value != null);
            Assert.Equal("papers", props.Metadata.Single(m => m.Key == "kind").Value);
        }

        [Fact]
        public void FilesAndFoldersAreUploadedIntoADirectory()
        {
            var share = NewShare();
            var docs = Docs(Node(share));
            var local = LocalFolder();
            File.WriteAllText(Path.Combine(local, "new.txt"), "new");
            Directory.CreateDirectory(Path.Combine(local, "album", "inner"));
            File.WriteAllText(Path.Combine(local, "album", "inner", "c.txt"), "c");

            // The single file lands directly in docs, while the folder upload creates docs/album
            // and keeps its inner subtree.
            Assert.Equal(JobStatuses.Completed, ui.Run(new JobUploadFileToShareViewModel { Directory = docs, File = Path.Combine(local, "new.txt") }).Status);
            Assert.Equal(JobStatuses.Completed, ui.Run(new JobUploadFolderToShareViewModel { Directory = docs, Folder = Path.Combine(local, "album") }).Status);

            var cloudDocs = share.GetRootDirectoryReference().GetDirectoryReference("docs");
            Assert.Equal("new", cloudDocs.GetFileReference("new.txt").DownloadText());
            Assert.Equal("c", cloudDocs.GetDirectoryReference("album").GetDirectoryReference("inner").GetFileReference("c.txt").DownloadText());
            Assert.Contains(docs.Files, f => f.Name == "new.txt");
            // The tree is expected to update without a reload: docs gains an album node whose only
            // child directory is inner.
            Assert.Equal("inner", docs.Directories.Single(d => d.Name == "album").Directories.Single().Name);
        }

        [Fact]
        public void DriveBackupCopiesTheFolderTreeWithoutHiddenItems()
        {
            var share = NewShare();
            var local = LocalFolder();
            File.WriteAllText(Path.Combine(local, "root.txt"), "root");
            File.WriteAllText(Path.Combine(local, ".hidden"), "hidden");
            Directory.CreateDirectory(Path.Combine(local, "inner"));
            File.WriteAllText(Path.Combine(local, "inner", "c.txt"), "c");

            // A path that ends in a separator, as a drive root does, still names its folder.
            var job = ui.Run(new JobBackupDriveToShareViewModel { Share = Node(share), Drive = local + Path.DirectorySeparatorChar });

            Assert.Equal(JobStatuses.Completed, job.Status);
            // The backup lands in a share directory named after the local folder, found here with
            // Path.GetFileName of the path without its trailing separator.
            var backup = share.GetRootDirectoryReference().GetDirectoryReference(Path.GetFileName(local));
            Assert.Equal("root", backup.GetFileReference("root.txt").DownloadText());
            Assert.Equal("c", backup.GetDirectoryReference("inner").GetFileReference("c.txt").DownloadText());
            // A file whose name starts with a dot is expected to be left out of the backup.
            Assert.False(backup.GetFileReference(".hidden").Exists());
        }

        [Fact]
        public void SelectedFilesAndWholeDirectoriesDownload()
        {
            var share = NewShare();
            var node = Node(share);
            var single = LocalFolder();
            var whole = LocalFolder();

            // One file goes to the single folder; the share root, with its whole tree, goes to the
            // whole folder.
            Assert.Equal(JobStatuses.Completed, ui.Run(new JobDownloadFileViewModel { File = node.Files.Single(), LocalFolder = single }).Status);
            Assert.Equal(JobStatuses.Completed, ui.Run(new JobDownloadFolderViewModel { Directory = node, LocalFolder = whole }).Status);

            Assert.Equal("top", File.ReadAllText(Path.Combine(single, "top.txt")));
            // Substring(whole.Length + 1) cuts the folder and its separator, leaving paths such as
            // docs/sub/b.txt. The sorted list shows that nested directories come down too.
            Assert.Equal(new[] { "docs/a.txt", "docs/sub/b.txt", "top.txt" },
                Directory.GetFiles(whole, "*", SearchOption.AllDirectories).Select(f => f.Substring(whole.Length + 1)).OrderBy(f => f));
            Assert.Equal("b", File.ReadAllText(Path.Combine(whole, "docs", "sub", "b.txt")));
        }

        [Fact]
        public void DeletedFileLeavesShareAndList()
        {
            var share = NewShare();
            var node = Node(share);
            var top = node.Files.Single();

            Assert.Equal(JobStatuses.Completed, ui.Run(new JobDeleteFileViewModel { File = top }).Status);

            Assert.False(share.GetRootDirectoryReference().GetFileReference("top.txt").Exists());
            // The file node must leave the share node's Files list as well as the service.
            Assert.Empty(node.Files);
        }

        [Fact]
        public void FilePropertiesShowAttributesAndSaveMetadata()
        {
            var share = NewShare();
            var props = Node(share).Files.Single().Properties;
            ui.Load(props);
            // "top" is three bytes, and Length is compared as a long (3L) because that is how the
            // value is expected to be boxed.
            Assert.Equal(3L, props.Properties.Single(p => p.Name == "Length").Value);

            ui.Invoke(() => props.AddMetadata());
            props.Metadata.Single().Value = "note";
            props.UpdateMetadata().Wait();
            var file = share.GetRootDirectoryReference().GetFileReference("top.txt");
            file.FetchAttributes();
            Assert.Equal("note", file.Metadata["Key1"]);

            props.HttpsOrHttp = true;
            props.HttpsOnly = false;
            props.StartIPAddress = "10.0.0.300";
            Assert.Throws<System.ArgumentException>(() => props.GenerateUrlWithSASToken());
            props.StartIPAddress = null;
            props.GenerateUrlWithSASToken();
            Assert.StartsWith(file.Uri + "?", props.UriWithSASToken);
            Assert.Contains("sp=rl", props.UriWithSASToken);
            Assert.DoesNotContain("spr=", props.UriWithSASToken);
        }

        /// <summary>
        /// Counts the jobs first, copies the item to the global clipboard, selects the target
        /// folder and pastes. It returns the newest job once that job has finished.
        /// </summary>
        private JobViewModel Paste(ItemViewModel copied, FolderViewModel target)
        {
            var jobs = ViewModelLocator.Main.Jobs.Count;
            ViewModelLocator.Clipboard.CopyItem(copied);
            ViewModelLocator.Main.SelectedFolder = target;
            // Checks that the clipboard accepts this source for this target before pasting.
            Assert.True(ViewModelLocator.Clipboard.CanPaste);
            ViewModelLocator.Clipboard.DoPaste();
            // Waits for a job beyond the count taken before the paste, so an earlier paste's
            // finished job cannot end the wait. It treats any status ordered after Running as
            // final.
            ui.WaitFor(() => ViewModelLocator.Main.Jobs.Count > jobs && ViewModelLocator.Main.Jobs.Last().Status > JobStatuses.Running);
            ui.Flush();
            return ViewModelLocator.Main.Jobs.Last();
        }

        [Fact]
        public void PasteCopiesBetweenContainersAndShares()
        {
            var blobs = storage.StorageTypes.OfType<BlobsViewModel>().Single();
            var container = Storage.Account.CreateCloudBlobClient().GetContainerReference(Storage.NewName("paste"));
            container.Create();
            container.GetBlockBlobReference("one.txt").UploadText("one");
            container.GetBlockBlobReference("deep/two.txt").UploadText("two");
            // The blob container holds one.txt at its root plus two virtual directories, deep and
            // dir, made only by the slash in the blob names.
            container.GetBlockBlobReference("dir/keep.txt").UploadText("keep");
            ui.Load(blobs);
            var containerNode = blobs.Folders.OfType<ContainerViewModel>().Single(c => c.Name == container.Name);
            ui.Load(containerNode);
            var blobDir = containerNode.Folders.OfType<DirectoryViewModel>().Single(d => d.Name == "dir");

            var source = Node(NewShare());
            var target = Node(NewShare());
            var targetRoot = target.Share.GetRootDirectoryReference();

            // Pasting the container onto the share root turns each blob into a file, and the deep/
            // prefix becomes a real share directory.
            Assert.Equal(JobStatuses.Completed, Paste(containerNode, target).Status);
            Assert.Equal("one", targetRoot.GetFileReference("one.txt").DownloadText());
            Assert.Equal("two", targetRoot.GetDirectoryReference("deep").GetFileReference("two.txt").DownloadText());

            var docs = target.Directories.Single(d => d.Name == "docs");
            // Pasting a whole share into docs copies its contents under the target's docs.
            // Source's top.txt lands beside the existing a.txt, and source's docs becomes
            // docs/docs with sub/b.txt inside.
            Assert.Equal(JobStatuses.Completed, Paste(source, docs).Status);
            Assert.Equal("b", targetRoot.GetDirectoryReference("docs").GetDirectoryReference("docs").GetDirectoryReference("sub").GetFileReference("b.txt").DownloadText());
            Assert.Equal("top", targetRoot.GetDirectoryReference("docs").GetFileReference("top.txt").DownloadText());

            // A blob directory copied into a share keeps its name as a share directory.
            var fresh = Node(NewShare());
            // This job is run directly rather than through the clipboard, with a fresh share as
            // the destination.
            Assert.Equal(JobStatuses.Completed, ui.Run(new JobCopyBlobDirectoryToShareViewModel { Source = blobDir, Destination = fresh }).Status);
            Assert.Equal("keep", fresh.Share.GetRootDirectoryReference().GetDirectoryReference("dir").GetFileReference("keep.txt").DownloadText());

            // Share files into a container or blob directory: the blob service is asked to copy
            // from the file's signed URL. The emulator copies only from itself, so it refuses the
            // source; a real account copies it.
            foreach (var blobTarget in new FolderViewModel[] { containerNode, blobDir })
            {
                var job = Paste(source, blobTarget);
                Assert.Equal(JobStatuses.Failed, job.Status);
                // Both targets, container and blob directory, must fail with the service's
                // message, and the job must report Failed rather than stay running.
                Assert.Equal("The specified resource does not exist", job.StatusMessage);
            }
        }
    }
}
