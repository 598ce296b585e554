/*
 * Tests of the queue view models against the local queue service. Each test creates a queue with
 * NewQueue through the SDK and loads its node from the queues root with Node. It then runs a job
 * or a properties view model and compares the view with what PeekMessages returns from the
 * service. Peeking reads messages without dequeuing them or hiding them from later reads.
 */
using System.Linq;
using System.Text;
using AzureStorageManager.Enums;
using AzureStorageManager.ViewModels;
using AzureStorageManager.ViewModels.Jobs;
using Microsoft.WindowsAzure.Storage.Queue;
using Xunit;

namespace AzureStorageManager.Tests
{
    [Collection("UI")]
    public class QueueTests
    {
        private readonly UiThread ui;
        private readonly QueuesViewModel queues;

        public QueueTests(UiThread ui)
        {
            this.ui = ui;
            queues = Storage.AddAccount().StorageTypes.OfType<QueuesViewModel>().Single();
        }

        /// <summary>
        /// Messages are added in the order given, which is the order the tests later expect from
        /// peeks and from the node's Messages.
        /// </summary>
        private static CloudQueue NewQueue(params string[] messages)
        {
            var queue = Storage.Account.CreateCloudQueueClient().GetQueueReference(Storage.NewName("queue"));
            queue.Create();
            foreach (var message in messages)
                queue.AddMessage(new CloudQueueMessage(message));
            return queue;
        }

        /// <summary>
        /// Loads the queues root so the new queue is listed, then the queue node so its Messages
        /// and MessageCount are filled.
        /// </summary>
        private QueueViewModel Node(CloudQueue queue)
        {
            ui.Load(queues);
            var node = queues.Folders.OfType<QueueViewModel>().Single(q => q.Name == queue.Name);
            ui.Load(node);
            return node;
        }

        [Fact]
        public void QueueShowsItsMessagesWithoutTakingThem()
        {
            var queue = NewQueue("one", "two");

            var node = Node(queue);

            Assert.Equal(new[] { "one", "two" }, node.Messages.Select(m => m.AsString));
            Assert.Equal(2, node.MessageCount);
            // Still seeing two messages after the node loaded shows that loading peeked rather
            // than received them; 32 is the most one peek can return.
            Assert.Equal(2, queue.PeekMessages(32).Count());
        }

        [Fact]
        public void NewQueueAndDeletedQueueFollowInTheTree()
        {
            ui.Load(queues);
            var name = Storage.NewName("made");

            Assert.Equal(JobStatuses.Completed, ui.Run(new JobCreateQueueViewModel { Queues = queues, QueueName = name }).Status);
            var queue = Storage.Account.CreateCloudQueueClient().GetQueueReference(name);
            Assert.True(queue.Exists());
            var node = queues.Folders.OfType<QueueViewModel>().Single(q => q.Name == name);

            Assert.Equal(JobStatuses.Completed, ui.Run(new JobDeleteQueueViewModel { Queues = queues, Queue = node }).Status);
            Assert.False(queue.Exists());
            Assert.DoesNotContain(node, queues.Folders);
        }

        [Fact]
        public void NewMessagesAreSentAsTextOrBytes()
        {
            var queue = NewQueue();
            var node = Node(queue);
            // The bytes include 0 and 250 rather than readable text, so they must come back from
            // the service unchanged.
            var bytes = new byte[] { 0, 1, 2, 250 };

            ui.Run(new JobNewQueueMessageViewModel { Queue = node, Message = "hello" });
            // When Bytes is set, Message is expected to be ignored: the second stored message must
            // equal the bytes, not "ignored".
            ui.Run(new JobNewQueueMessageViewModel { Queue = node, Message = "ignored", Bytes = bytes });

            var stored = queue.PeekMessages(32).ToList();
            Assert.Equal("hello", stored[0].AsString);
            Assert.Equal(bytes, stored[1].AsBytes);
            // Both sent messages must also appear in the node's list, without reloading it.
            Assert.Equal(2, node.Messages.Count);
        }

        [Fact]
        public void DeletingTheSelectedMessageLeavesTheOthers()
        {
            var queue = NewQueue("keep", "drop", "also keep");
            var node = Node(queue);
            node.SelectedMessage = node.Messages.Single(m => m.AsString == "drop");

            var job = ui.Run(new JobDeleteQueueMessageViewModel { Queue = node, QueueMessage = node.SelectedMessage });

            Assert.Equal(JobStatuses.Completed, job.Status);
            // Only the selected message goes; the other two keep their order both on the service
            // and in the node's list.
            Assert.Equal(new[] { "keep", "also keep" }, queue.PeekMessages(32).Select(m => m.AsString));
            Assert.Equal(new[] { "keep", "also keep" }, node.Messages.Select(m => m.AsString));
        }

        [Fact]
        public void QueuePropertiesSaveMetadataAndPoliciesAndMakeAPeekingUrl()
        {
            var queue = NewQueue("visible");
            queue.Metadata["owner"] = "me";
            queue.SetMetadata();
            // The properties view model is built directly from the loaded queue node.
            var props = new QueuePropertiesViewModel(Node(queue));
            ui.Load(props);
            Assert.Equal("me", props.Metadata.Single().Value);

            props.Metadata.Single().Value = "you";
            props.UpdateMetadata().Wait();
            queue.FetchAttributes();
            Assert.Equal("you", queue.Metadata["owner"]);

            ui.Invoke(() => props.AddSharedAccessPolicy());
            props.SharedAccessPolicies.Single().CanProcessMessages = true;
            props.UpdateSharedAccessPoliciesAsync().Wait();
            var stored = queue.GetPermissions().SharedAccessPolicies.Single();
            // Only CanProcessMessages was set, yet Read is expected too, so a new policy is taken
            // to start with read permission.
            Assert.Equal(SharedAccessQueuePermissions.Read | SharedAccessQueuePermissions.ProcessMessages, stored.Value.Permissions);

            // The ad-hoc token gets read only, which is enough for the peek made through it below.
            props.Permissions = SharedAccessQueuePermissions.Read;
            props.HttpsOrHttp = true;
            props.HttpsOnly = false;
            props.StartIPAddress = "10.0.0.300";
            Assert.Throws<System.ArgumentException>(() => props.GenerateUrlWithSASToken());
            props.StartIPAddress = null;
            props.GenerateUrlWithSASToken();
            Assert.DoesNotContain("spr=", props.UriWithSASToken);
            // The SDK reads the SAS credentials from the URI's query string, so this queue client
            // acts only with the token's rights.
            var viaSas = new CloudQueue(new System.Uri(props.UriWithSASToken));
            Assert.Equal("visible", viaSas.PeekMessage().AsString);
        }
    }
}
