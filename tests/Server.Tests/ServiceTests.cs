/*
 * Runs the chat and online-user services in-process and checks them through client channels, as a
 * caller over HTTP would see them. The constructor hosts both services on new ports, Dispose
 * closes them, and each test sends messages or adds members and then asserts on what the queries
 * return. The assertions pin down the expected rules: who sees a message, read and age filtering,
 * clearing, and how duplicate users are handled.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using ChatServiceLibrary;
using Xunit;
using static ChatServiceLibrary.ChatMsgStatus;

namespace Server.Tests
{
    // Each test hosts fresh services at localhost addresses and calls them over BasicHttpBinding.
    public class ServiceTests : IDisposable
    {
        /// <summary>
        /// Shared by every instance and raised with Interlocked.Increment, so each host gets its
        /// own port: the first test instance listens on 8701 and 8702, the next on 8703 and 8704.
        /// </summary>
        static int port = 8700;
        List<ServiceHost> lstHosts = new List<ServiceHost>();
        IChatService chat;
        IOnlineUsersService users;
        /// <summary>
        /// New GUID chat ids for each test instance keep one test's messages out of another's
        /// queries.
        /// </summary>
        string strChatA = Guid.NewGuid().ToString(), strChatB = Guid.NewGuid().ToString();

        public ServiceTests()
        {
            chat = Open<IChatService>(typeof(ChatService));
            users = Open<IOnlineUsersService>(typeof(OnlineUsersService));
        }

        T Open<T>(Type tService)
        {
            // The URI's trailing slash makes the port the whole base address.
            Uri uri = new Uri("http://localhost:" + Interlocked.Increment(ref port) + "/");
            ServiceHost host = new ServiceHost(tService, uri);
            host.Open();
            lstHosts.Add(host);
            return ChannelFactory<T>.CreateChannel(new BasicHttpBinding(), new EndpointAddress(uri));
        }

        public void Dispose()
        {
            // Closing the hosts after each test releases their ports.
            lstHosts.ForEach(h => h.Close());
        }

        string Send(string strChatId, string strSender, string strReceiver, int iHoursAgo = 0)
        {
            // iHoursAgo backdates SubmittedDate; 2 gives a message two hours old, which
            // ClearOldMessages is expected to drop.
            return chat.SendMessage(new ChatMsg { ChatId = strChatId, Sender = strSender, Receiver = strReceiver, SubmittedDate = DateTime.Now.AddHours(-iHoursAgo) });
        }

        [Fact]
        public void SendMessage_StoresForReceiverAndSender()
        {
            // A GUID chat id is expected back unchanged.
            Assert.Equal(strChatA, Send(strChatA, "ann", "bob"));
            Assert.Equal("ann", Assert.Single(chat.GetMessages(strChatA, "bob", Recent)).Sender);
            // The sender is expected to get the same message as the receiver.
            Assert.Equal("ann", Assert.Single(chat.GetMessages(strChatA, "ann", Recent)).Sender);
        }

        [Fact]
        public void GetMessages_OnlyThatChatAndReceiver()
        {
            Send(strChatA, "ann", "bob");
            Send(strChatB, "ann", "bob");
            Send(strChatA, "carl", "dan");
            ChatMsg chMsg = Assert.Single(chat.GetMessages(strChatA, "bob", Recent));
            // Concatenating the two fields checks both the chat and the receiver in a single
            // assertion.
            Assert.Equal(strChatA + "bob", chMsg.ChatId + chMsg.Receiver);
        }

        [Fact]
        public void GetMessagesByUserId_AcrossChats()
        {
            Send(strChatA, "ann", "bob");
            Send(strChatB, "carl", "bob");
            Assert.Equal(new[] { strChatA, strChatB }, chat.GetMessagesByUserId("bob").ConvertAll(c => c.ChatId));
        }

        [Fact]
        public void MessageStatusToRead_LeavesOutReadMessage()
        {
            // Marking an unknown id first is expected not to throw.
            chat.MessageStatusToRead(Guid.NewGuid().ToString());
            Send(strChatA, "ann", "bob");
            Send(strChatA, "ann", "bob");
            // The two messages are identical, so either one can be marked read.
            string strMsgId = chat.GetMessages(strChatA, "bob", Recent)[0].MsgId;
            chat.MessageStatusToRead(strMsgId);
            Assert.NotEqual(strMsgId, Assert.Single(chat.GetMessages(strChatA, "bob", Recent)).MsgId);
            Assert.NotEqual(strMsgId, Assert.Single(chat.GetMessagesByUserId("bob")).MsgId);
            // All still returns the read message that the Recent queries leave out.
            Assert.Equal(2, chat.GetMessages(strChatA, "bob", All).Count);
        }

        [Fact]
        public void ClearMessages_RemovesWholeChat()
        {
            Send(strChatA, "ann", "bob");
            Send(strChatA, "bob", "ann");
            Send(strChatB, "ann", "bob");
            chat.ClearMessages(strChatA);
            Assert.Empty(chat.GetMessages(strChatA, "bob", All));
            Assert.Empty(chat.GetMessages(strChatA, "ann", All));
            Assert.Single(chat.GetMessages(strChatB, "bob", All));
        }

        [Fact]
        public void ClearOldMessages_RemovesOlderThanAnHour()
        {
            Send(strChatA, "ann", "bob", 2);
            Send(strChatA, "carl", "bob");
            chat.ClearOldMessages();
            Assert.Equal("carl", Assert.Single(chat.GetMessages(strChatA, "bob", All)).Sender);
        }

        [Fact]
        public void ChatServiceBranches()
        {
            // A chat id that is not a GUID is expected to return an empty string.
            Assert.Equal("", Send("chat1", "ann", "bob"));
            Assert.Empty(chat.GetMessages("AllGartaraChats", "bob", All));
            Send(strChatA, "ann", "bob");
            Send(strChatB, "carl", "dan");
            // Expects four messages from the three sends above.
            Assert.Equal(4, chat.GetMessages("AllGartaraChats", "bob", Recent).Count);
        }

        [Fact]
        public void AddOnlineUser_GetOnlineUsers()
        {
            users.AddOnlineUser(new Member { UserId = "ann" });
            users.AddOnlineUser(new Member { UserId = "bob" });
            // Adding bob a second time is expected to leave only one bob entry.
            users.AddOnlineUser(new Member { UserId = "bob" });
            List<Member> lst = users.GetOnlineUsers("ann");
            Assert.Equal(new[] { "ann", "bob" }, lst.ConvertAll(m => m.UserId));
            // CurrentUser is expected to be true only for the caller's own entry.
            Assert.Equal(new[] { true, false }, lst.ConvertAll(m => m.CurrentUser));
            Guid gu;
            Assert.All(lst, m => Assert.True(Guid.TryParse(m.ChatId, out gu)));
            // Bob is expected to see the same chat ids, in the same order, as ann.
            Assert.Equal(lst.ConvertAll(m => m.ChatId), users.GetOnlineUsers("bob").ConvertAll(m => m.ChatId));
        }

        [Fact]
        public void RemoveOnlieUser_UnlistsOnlyThatUser()
        {
            users.AddOnlineUser(new Member { UserId = "ann" });
            users.AddOnlineUser(new Member { UserId = "bob" });
            users.RemoveOnlieUser("ann");
            Assert.Equal("bob", Assert.Single(users.GetOnlineUsers("bob")).UserId);
        }
    }
}
