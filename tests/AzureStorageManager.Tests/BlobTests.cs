/*
 * Blob tests against the emulator cover container listing, paging, create and delete, container
 * properties, SAS links, size counting, uploads, downloads, directory delete, snapshots and paste.
 * Each test builds its own container with NewContainer and loads its tree node through the
 * UiThread fixture. Jobs run with ui.Run, and the results are then checked both in storage,
 * through the client library, and in the view models. LocalFolder and AssertDownloaded set up
 * files on disk and compare them.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using AzureStorageManager.Constants;
using AzureStorageManager.Enums;
using AzureStorageManager.ViewModels;
using AzureStorageManager.ViewModels.Jobs;
using Microsoft.WindowsAzure.Storage.Blob;
using Xunit;

namespace AzureStorageManager.Tests
{
    [Collection("UI")]
    public class BlobTests
    {
        private readonly UiThread ui;
        private readonly StorageViewModel storage;
        private readonly BlobsViewModel blobs;

        /// <summary>
        /// xUnit makes a new instance for each test, so each test adds its own account through
        /// Storage.AddAccount and takes that account's single Blobs node.
        /// </summary>
        public BlobTests(UiThread ui)
        {
            this.ui = ui;
            storage = Storage.AddAccount();
            blobs = storage.StorageTypes.OfType<BlobsViewModel>().Single();
        }

        /// <summary>
        /// A container holding a block, a page and an append blob and a blob in dir/sub/.
        /// </summary>
        private static CloudBlobContainer NewContainer()
        {
            var container = Storage.Account.CreateCloudBlobClient().GetContainerReference(Storage.NewName("blobs"));
            container.Create();
            container.GetBlockBlobReference("block.txt").UploadText("block");
            var page = container.GetPageBlobReference("page.bin");
            page.UploadFromByteArray(new byte[512], 0, 512);
            var append = container.GetAppendBlobReference("append.log");
            append.CreateOrReplace();
            append.AppendText("append");
            container.GetBlockBlobReference("dir/sub/deep.txt").UploadText("deep");
            return container;
        }

        /// <summary>
        /// The container's node, as the tree shows it under Blobs, loaded.
        /// </summary>
        private ContainerViewModel Node(CloudBlobContainer container)
        {
            // Blobs is loaded again on each call, so a container created just before appears among
            // its folders.
            ui.Load(blobs);
            var node = blobs.Folders.OfType<ContainerViewModel>().Single(c => c.Name == container.Name);
            ui.Load(node);
            return node;
        }

        [Fact]
        public void ContainersListTheirBlobsAndDirectories()
        {
            var container = NewContainer();
            var node = Node(container);

            // Names are sorted before comparing, so the order of the listing does not matter.
            // dir/sub/deep.txt is not a file here; it shows up as the single folder dir.
            Assert.Equal(new[] { "append.log", "block.txt", "page.bin" }, node.Files.Select(f => f.Name).OrderBy(n => n));
            Assert.Equal(new[] { "AppendBlob", "BlockBlob", "PageBlob" }, node.Files.OrderBy(f => f.Name).Select(f => f.Type.ToString()));
            var dir = Assert.IsType<DirectoryViewModel>(Assert.Single(node.Folders));
            Assert.Equal("dir", dir.Name);

            // Each level is loaded on its own: dir holds only the folder sub, and sub holds the
            // one blob.
            ui.Load(dir);
            var sub = Assert.IsType<DirectoryViewModel>(Assert.Single(dir.Folders));
            Assert.Equal("sub", sub.Name);
            ui.Load(sub);
            Assert.Equal("deep.txt", Assert.Single(sub.Files).Name);
        }

        [Fact]
        public void PagingMovesThroughAContainer()
        {
            var container = NewContainer();
            var pageSize = GlobalConstants.BlobsPerFetch;
            // BlobsPerFetch is a static setting. It is set to 2 for this test and restored in the
            // finally block; otherwise later tests would page by 2 as well.
            GlobalConstants.BlobsPerFetch = 2;
            try
            {
                var node = Node(container);
                // Move starts a page change and waits for its task, then for IsLoading to clear.
                // It then flushes the UI thread, so Files and the indexes are current before the
                // asserts.
                void Move(System.Func<System.Threading.Tasks.Task> move)
                {
                    move().Wait();
                    ui.WaitFor(() => !node.IsLoading);
                    ui.Flush();
                }
                // With three blobs, one directory and two items per fetch, the first page shows
                // blobs 1 to 2. It offers a next page but no previous one.
                Assert.Equal(2, node.Files.Count);
                Assert.Equal(1, node.FromItemIndex);
                Assert.Equal(2, node.ToItemIndex);
                Assert.True(node.CanNextPage);
                Assert.False(node.CanPreviousPage);

                Move(node.NextPageAsync);
                // The second page holds the last blob and the directory, so nothing follows it.
                Assert.Single(node.Files);
                // FromItemIndex and ToItemIndex count blobs only: the page shows one blob, number
                // 3, so both indexes are 3.
                Assert.Equal(3, node.FromItemIndex);
                Assert.Equal(3, node.ToItemIndex);
                Assert.False(node.CanNextPage);
                Assert.True(node.CanPreviousPage);

                Move(node.PreviousPageAsync);
                Assert.Equal(2, node.Files.Count);
                Assert.Equal(1, node.FromItemIndex);

                // Going forward and then to the first page must reset CurrentPageIndex to 1 and
                // show the first two blobs again.
                Move(node.NextPageAsync);
                Move(node.FirstPageAsync);
                Assert.Equal(1, node.CurrentPageIndex);
                Assert.Equal(2, node.Files.Count);
            }
            finally
            {
                GlobalConstants.BlobsPerFetch = pageSize;
            }
        }

        [Fact]
        public void NewContainerIsCreatedWithItsAccessLevelAndABadNameFails()
        {
            ui.Load(blobs);
            var name = Storage.NewName("new");
            // Blob access allows anonymous reads of blobs but not listing of the container; the
            // assert reads the level back from the container's permissions.
            var job = ui.Run(new JobCreateContainerViewModel { Blobs = blobs, ContainerName = name, AccessType = BlobContainerPublicAccessType.Blob });

            Assert.Equal(JobStatuses.Completed, job.Status);
            var container = Storage.Account.CreateCloudBlobClient().GetContainerReference(name);
            Assert.Equal(BlobContainerPublicAccessType.Blob, container.GetPermissions().PublicAccess);
            Assert.Contains(blobs.Folders, f => f.Name == name);

            // Container names allow only lower-case letters, digits and hyphens, so the upper-case
            // letters and the underscore make the create fail. The job ends as Failed with a
            // message, and no node is added.
            var bad = ui.Run(new JobCreateContainerViewModel { Blobs = blobs, ContainerName = "Bad_Name" });
            Assert.Equal(JobStatuses.Failed, bad.Status);
            Assert.False(string.IsNullOrEmpty(bad.ExceptionMessage));
            Assert.DoesNotContain(blobs.Folders, f => f.Name == "Bad_Name");
        }

        [Fact]
        public void DeletedContainerLeavesStorageAndTree()
        {
            var container = NewContainer();
            var node = Node(container);

            // The job takes both the container node and the Blobs node it sits under. It must
            // delete the container in storage and drop the node from the tree.
            var job = ui.Run(new JobDeleteContainerViewModel { Container = node, Storage = node.Parent as BlobsViewModel });

            Assert.Equal(JobStatuses.Completed, job.Status);
            Assert.False(container.Exists());
            Assert.DoesNotContain(node, blobs.Folders);
        }

        [Fact]
        public void ContainerPropertiesLoadAndSaveMetadataAccessAndPolicies()
        {
            var container = NewContainer();
            // Metadata is set through the client before the node is loaded, so the properties view
            // has a value to show.
            container.Metadata["owner"] = "me";
            container.SetMetadata();
            var props = Node(container).Properties;
            ui.Load(props);

            Assert.Contains(props.Properties, p => p.Name == "ETag" && p.Value != null);
            Assert.Equal("me", props.Metadata.Single(m => m.Key == "owner").Value);
            Assert.Equal(BlobContainerPublicAccessType.Off, props.AccessType);

            // Rows with a blank key or value are left out, keys are trimmed and the first of two
            // equal keys wins.
            ui.Invoke(() =>
            {
                // The first added row gets the default key Key2 and the value blue. The second row
                // is given no value and is not saved. The third row's key trims to owner and loses
                // to the existing row, so owner keeps me.
                props.AddMetadata();
                props.Metadata.Last().Value = "blue";
                props.AddMetadata();
                props.AddMetadata();
                props.Metadata.Last().Key = " owner ";
                props.Metadata.Last().Value = "later";
            });
            props.UpdateMetadata().Wait();
            container.FetchAttributes();
            Assert.Equal(new[] { "Key2=blue", "owner=me" }, container.Metadata.Select(m => m.Key + "=" + m.Value).OrderBy(m => m));

            props.AccessType = BlobContainerPublicAccessType.Container;
            props.UpdateAccessType().Wait();
            Assert.Equal(BlobContainerPublicAccessType.Container, container.GetPermissions().PublicAccess);

            ui.Invoke(() => props.AddSharedAccessPolicy());
            var policy = props.SharedAccessPolicies.Single();
            // A new policy reads and lists; each box toggles its flag.
            policy.CanWrite = true;
            props.UpdateSharedAccessPoliciesAsync().Wait();
            // The policy is stored under its default name Key1, and its stored permissions must be
            // exactly these three flags.
            var stored = container.GetPermissions().SharedAccessPolicies["Key1"];
            Assert.Equal(SharedAccessBlobPermissions.Read | SharedAccessBlobPermissions.List | SharedAccessBlobPermissions.Write, stored.Permissions);

            // The access level change kept the policies, and a reload lists them again.
            ui.Load(props);
            Assert.Equal(BlobContainerPublicAccessType.Container, props.AccessType);
            // GroupPolicies offers (None) as well as each stored policy, here Key1.
            Assert.Equal(new[] { "(None)", "Key1" }, props.GroupPolicies.Select(g => g.Key));
        }

        [Fact]
        public void ContainerSasUrlListsTheContainer()
        {
            var container = NewContainer();
            var props = Node(container).Properties;
            ui.Load(props);

            // HTTP or HTTPS picked leaves the link unrestricted; an address that does not parse
            // stops the link instead of dropping the restriction.
            props.HttpsOrHttp = true;
            props.HttpsOnly = false;
            props.StartIPAddress = "10.0.0.300";
            // A failed generation must leave UriWithSASToken null rather than build a link without
            // the address limit.
            Assert.Throws<System.ArgumentException>(() => props.GenerateUriWithSASToken());
            Assert.Null(props.UriWithSASToken);
            props.StartIPAddress = null;
            props.GenerateUriWithSASToken();

            Assert.DoesNotContain("spr=", props.UriWithSASToken);
            // The link is a full URL that WebClient fetches, and it must return the container
            // listing. The same listing request without a token is refused, because the
            // container's access level is Off.
            var listing = new WebClient().DownloadString(props.UriWithSASToken);
            Assert.Contains("<Name>block.txt</Name>", listing);
            Assert.Throws<WebException>(() => new WebClient().DownloadString(container.Uri + "?comp=list&restype=container"));
        }

        [Fact]
        public void CalcCountsBlobsAndSizes()
        {
            var container = NewContainer();
            var props = Node(container).Properties;
            // With CalcBillableSize set, Calc also works out BillableSize. It runs in the
            // background, so the test waits until all four blobs are counted and CanCalc is back.
            props.CalcBillableSize = true;

            props.Calc();

            ui.WaitFor(() => props.BlobsCount == 4 && props.CanCalc);
            // The content sizes are 5 for block, 512 for the page blob, 6 for append and 4 for
            // deep, 527 in all. The billable lower bound below works out to 5 + 6 + 4 + 124 + 2 *
            // 8 = 155.
            Assert.Equal(5 + 512 + 6 + 4, props.TotalSize);
            // Block and append blobs bill their length; the page blob adds its overhead.
            Assert.True(props.BillableSize >= 5 + 6 + 4 + 124 + 2 * "page.bin".Length);
        }

        /// <summary>
        /// Creates a temp folder and writes each given relative path as a file whose text is that
        /// path. With no paths the folder itself is not created, so the download tests show that
        /// the jobs create it.
        /// </summary>
        private static string LocalFolder(params string[] files)
        {
            var folder = Path.Combine(Path.GetTempPath(), Storage.NewName("local"));
            foreach (var file in files)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, file)));
                File.WriteAllText(Path.Combine(folder, file), file);
            }
            return folder;
        }

        [Fact]
        public void DroppedFilesAndFoldersAreUploaded()
        {
            var container = NewContainer();
            var node = Node(container);
            var dir = (DirectoryViewModel)node.Folders.Single();
            // Each file's text is its own relative path. The extensions cover upper case, a known
            // image type and one with no known content type.
            var local = LocalFolder("notes.TXT", "photos/a.png", "photos/raw/b.unknownext");

            // The same local file goes once to the container root and once into dir; for dir the
            // job takes the directory node instead of the container.
            var file = ui.Run(new JobUploadFileViewModel { File = Path.Combine(local, "notes.TXT"), Container = node });
            var folder = ui.Run(new JobUploadFolderViewModel { Folder = Path.Combine(local, "photos"), Container = node });
            var intoDir = ui.Run(new JobUploadFileViewModel { File = Path.Combine(local, "notes.TXT"), Directory = dir });

            Assert.All(new[] { file, folder, intoDir }, j => Assert.Equal(JobStatuses.Completed, j.Status));
            // The content type comes from the extension regardless of case, so .TXT gives
            // text/plain. A file with an unknown extension is still uploaded.
            Assert.Equal("text/plain", Props(container, "notes.TXT").ContentType);
            Assert.Equal("image/png", Props(container, "photos/a.png").ContentType);
            Assert.Equal("photos/raw/b.unknownext", container.GetBlockBlobReference("photos/raw/b.unknownext").DownloadText());
            // Uploading into dir puts the blob under dir/, and the folder upload keeps the folder
            // name photos as the prefix.
            Assert.Equal("notes.TXT", container.GetBlockBlobReference("dir/notes.TXT").DownloadText());
            Assert.Contains(node.Files, f => f.Name == "notes.TXT");
            Assert.Contains(dir.Files, f => f.Name == "notes.TXT");
        }

        private static BlobProperties Props(CloudBlobContainer container, string name)
        {
            var blob = container.GetBlockBlobReference(name);
            blob.FetchAttributes();
            return blob.Properties;
        }

        [Fact]
        public void LocalFolderIsUploadedIntoAContainer()
        {
            var container = NewContainer();
            var local = LocalFolder("top.txt", "a/b/leaf.txt");

            // Unlike the folder upload above, this job puts the folder's contents at the container
            // root, without the local folder's name. It counts the two files in FilesUpload.
            var job = (JobUploadContainerViewModel)ui.Run(new JobUploadContainerViewModel { Container = Node(container), LocalFolderPath = local });

            Assert.Equal(JobStatuses.Completed, job.Status);
            Assert.Equal(2, job.FilesUpload);
            Assert.Equal("a/b/leaf.txt", container.GetBlockBlobReference("a/b/leaf.txt").DownloadText());
            Assert.Equal("top.txt", container.GetBlockBlobReference("top.txt").DownloadText());
        }

        private static void AssertDownloaded(string local, params string[] files)
        {
            // Turns every file under local into a path relative to it, with forward slashes, so it
            // compares directly with blob names; both lists are sorted.
            Assert.Equal(files.OrderBy(f => f), Directory.GetFiles(local, "*", SearchOption.AllDirectories)
                .Select(f => f.Substring(local.Length + 1).Replace('\\', '/')).OrderBy(f => f));
        }

        [Fact]
        public void ContainersAndDirectoriesDownloadWithTheirFolders()
        {
            var container = NewContainer();
            var node = Node(container);

            var parallel = LocalFolder();
            var serial = LocalFolder();
            var directory = LocalFolder();
            // The serial job downloads into a folder that already holds a file, and keeps it.
            Directory.CreateDirectory(serial);
            File.WriteAllText(Path.Combine(serial, "kept.txt"), "kept");
            // The parallel and serial container downloads and the directory download must each
            // rebuild the blob paths as folders on disk.
            Assert.Equal(JobStatuses.Completed, ui.Run(new JobDownloadContainerParallelViewModel { Container = node, LocalPath = parallel }).Status);
            Assert.Equal(JobStatuses.Completed, ui.Run(new JobDownloadContainerViewModel { Container = node, LocalPath = serial }).Status);
            Assert.Equal(JobStatuses.Completed, ui.Run(new JobDownloadDirectoryViewModel { Directory = (DirectoryViewModel)node.Folders.Single(), LocalPath = directory }).Status);

            AssertDownloaded(parallel, "append.log", "block.txt", "page.bin", "dir/sub/deep.txt");
            AssertDownloaded(serial, "append.log", "block.txt", "page.bin", "dir/sub/deep.txt", "kept.txt");
            // The directory download takes paths relative to dir, so deep.txt lands in sub.
            AssertDownloaded(directory, "sub/deep.txt");
            Assert.Equal("append", File.ReadAllText(Path.Combine(serial, "append.log")));
            Assert.Equal("deep", File.ReadAllText(Path.Combine(parallel, "dir", "sub", "deep.txt")));
            // The page blob comes down at its full 512 bytes.
            Assert.Equal(512, new FileInfo(Path.Combine(parallel, "page.bin")).Length);

            // A container gone from the service fails the download instead of leaving it running.
            container.Delete();
            var gone = new JobDownloadContainerParallelViewModel { Container = node, LocalPath = LocalFolder() };
            // Wait(30000) limits the run to 30 seconds; a job still running by then fails the
            // assert.
            Assert.True(ViewModelLocator.Main.AddJobAndRunAsync(gone).Wait(30000));
            Assert.Equal(JobStatuses.Failed, gone.Status);
        }

        [Fact]
        public void DeletedBlobDirectoryTakesItsBlobs()
        {
            var container = NewContainer();
            var node = Node(container);
            var dir = (DirectoryViewModel)node.Folders.Single();

            // The job must delete every blob under dir/, at any depth, and leave the blobs at the
            // root.
            Assert.Equal(JobStatuses.Completed, ui.Run(new JobDeleteBlobDirectoryViewModel { Directory = dir }).Status);

            // A flat listing, with true as the second argument, shows every blob name at any
            // depth.
            Assert.Equal(new[] { "append.log", "block.txt", "page.bin" }, container.ListBlobs(null, true).Cast<ICloudBlob>().Select(b => b.Name).OrderBy(n => n));
            Assert.Empty(node.Folders);
        }

        [Fact]
        public void SnapshotsAreListedCreatedRestoredAndDeleted()
        {
            var container = NewContainer();
            // Another blob whose name starts with this one's keeps its snapshot to itself.
            container.GetBlockBlobReference("block.txt.old").UploadText("old");
            container.GetBlockBlobReference("block.txt.old").Snapshot();
            // The snapshots view belongs to block.txt only.
            var blob = (CloudFileViewModel)Node(container).Files.Single(f => f.Name == "block.txt");
            var snapshots = blob.Snapshots;

            snapshots.CreateSnapshot().Wait();
            ui.WaitFor(() => !snapshots.IsLoading);
            ui.Flush();
            // Assert.Single shows that the snapshot of block.txt.old is not listed here.
            var snapshot = Assert.Single(snapshots.Snapshots);
            Assert.NotNull(snapshot.SnapshotTime);

            // The blob is changed after the snapshot, so the restore can be seen undoing the
            // change.
            container.GetBlockBlobReference("block.txt").UploadText("changed");
            snapshots.SelectedSnapshot = snapshot;
            snapshots.RestoreSnapshot().Wait();
            ui.WaitFor(() => !snapshots.IsLoading);
            Assert.Equal("block", container.GetBlockBlobReference("block.txt").DownloadText());

            // Flush lets the list update after the restore, before the snapshot is selected again
            // for delete.
            ui.Flush();
            snapshots.SelectedSnapshot = snapshots.Snapshots.Single();
            snapshots.DeleteSnapshot().Wait();
            ui.WaitFor(() => !snapshots.IsLoading);
            ui.Flush();
            Assert.Empty(snapshots.Snapshots);
            // Deleting the snapshot keeps the base blob with its restored content.
            Assert.Equal("block", container.GetBlockBlobReference("block.txt").DownloadText());
        }

        [Fact]
        public void PasteCopiesContainersAndDirectoriesIntoContainers()
        {
            var sourceContainer = NewContainer();
            // Snapshots and uncommitted blocks are not copied as blobs of their own.
            sourceContainer.GetBlockBlobReference("block.txt").Snapshot();
            // PutBlock without a committed block list leaves pending.txt with only an uncommitted
            // block.
            sourceContainer.GetBlockBlobReference("pending.txt").PutBlock("AAAA", new MemoryStream(new byte[] { 1 }), null);
            var source = Node(sourceContainer);
            var target = Node(NewContainer());
            var empty = Storage.Account.CreateCloudBlobClient().GetContainerReference(Storage.NewName("empty"));
            empty.Create();
            var clipboard = ViewModelLocator.Clipboard;

            clipboard.CopyItem(source);
            ViewModelLocator.Main.SelectedFolder = Node(empty);
            // Paste is offered once a container is copied and another container is selected.
            // DoPaste starts a copy job that is added at the end of Main.Jobs.
            Assert.True(clipboard.CanPaste);
            clipboard.DoPaste();
            // Status > Running waits until the job has ended either way. A failed copy is then
            // reported by the next assert rather than by the wait.
            ui.WaitFor(() => ViewModelLocator.Main.Jobs.Last() is JobCopyContainerViewModel j && j.Status > JobStatuses.Running);
            Assert.Equal(JobStatuses.Completed, ViewModelLocator.Main.Jobs.Last().Status);
            // The copy holds the four committed blobs, nested names included, with no snapshot and
            // no pending.txt.
            Assert.Equal(new[] { "append.log", "block.txt", "dir/sub/deep.txt", "page.bin" },
                empty.ListBlobs(null, true).Cast<ICloudBlob>().Select(b => b.Name).OrderBy(n => n));

            clipboard.CopyItem(source.Folders.Single());
            ViewModelLocator.Main.SelectedFolder = target;
            clipboard.DoPaste();
            // Pasting a blob directory into a container keeps its dir/ prefix in the target.
            ui.WaitFor(() => ViewModelLocator.Main.Jobs.Last() is JobCopyBlobDirectoryToContainerViewModelV2 j && j.Status == JobStatuses.Completed);
            Assert.Equal("deep", target.Container.GetBlockBlobReference("dir/sub/deep.txt").DownloadText());

            // A container is not pasted into a blob directory, so Paste is not offered there.
            clipboard.CopyItem(source);
            ViewModelLocator.Main.SelectedFolder = target.Folders.Single();
            Assert.False(clipboard.CanPaste);
        }
    }
}
