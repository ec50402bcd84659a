/*
 * Stores chat messages in one in-memory list that the single service instance shares across all
 * calls. SendMessage stores each accepted message plus a copy addressed back to its sender. The
 * query methods filter by chat id, receiver and status, and the other methods mark messages read
 * or remove them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace ChatServiceLibrary
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ChatService : IChatService
    {
        List<ChatMsg> lstChat = new List<ChatMsg>();
        public string SendMessage(ChatMsg chMsg)
        {
            Guid gu;
            // A ChatId that is not a GUID drops the message and returns an empty string.
            if (!Guid.TryParse(chMsg.ChatId, out gu))
                return string.Empty;
            // Each copy gets its own MsgId, so marking one read leaves the other new.
            chMsg.MsgId = Guid.NewGuid().ToString();
            lstChat.Add(chMsg);
            ChatMsg chatMsg = new ChatMsg();
            chatMsg.Receiver = chMsg.Sender;
            chatMsg.Sender = chMsg.Sender;
            chatMsg.Msg = chMsg.Msg;
            chatMsg.SubmittedDate = chMsg.SubmittedDate;
            chatMsg.ChatId = chMsg.ChatId;
            chatMsg.Status = 0;
            chatMsg.MsgId = Guid.NewGuid().ToString();
            lstChat.Add(chatMsg);
            return chMsg.ChatId;
        }

        public List<ChatMsg> GetMessages(string strChatId, string strUserId, ChatMsgStatus chStatus)
        {
            List<ChatMsg> lst;
            // This fixed id skips all filtering and returns the whole list.
            if (strChatId.Equals("AllGartaraChats"))
                return lstChat;

            if (chStatus == ChatMsgStatus.All)
                lst = lstChat.FindAll(c => c.ChatId.Equals(strChatId) && c.Receiver.Equals(strUserId));
            else
                lst = lstChat.FindAll(c => c.ChatId.Equals(strChatId)).FindAll(c => c.Receiver.Equals(strUserId) && c.Status == 0);
            return lst;
        }

        public List<ChatMsg> GetMessagesByUserId(string strUserId)
        {
            return lstChat.FindAll(c => c.Receiver.Equals(strUserId) && c.Status == 0);
        }

        public void ClearMessages(string strChatId)
        {
            lstChat.RemoveAll(c => c.ChatId.Equals(strChatId));
        }

        public void MessageStatusToRead(string strMsgId)
        {
            lstChat.FindAll(c => c.MsgId.Equals(strMsgId)).ForEach(c => c.Status = 1);
        }

        public void ClearOldMessages()
        {
            // Age comes from the SubmittedDate passed to SendMessage: 90 minutes gives 1.5 > 1 and
            // is removed, while exactly 60 minutes is kept.
            lstChat.RemoveAll(c => (DateTime.Now - c.SubmittedDate).TotalHours > 1);
        }
    }
}
