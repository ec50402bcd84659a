/*
 * Defines the WCF contracts for both services, the serialized Member and ChatMsg types passed
 * through them, and the ChatMsgStatus enum that picks how GetMessages filters.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace ChatServiceLibrary
{    
    [ServiceContract]
    public interface IChatService
    {
        /// <summary>
        /// Returns the message's ChatId, or an empty string when it does not parse as a GUID.
        /// </summary>
        [OperationContract]
        string SendMessage(ChatMsg chMsg);
        [OperationContract]
        List<ChatMsg> GetMessages(string strChatId, string strUserId, ChatMsgStatus chStatus);
        [OperationContract]
        List<ChatMsg> GetMessagesByUserId(string strUserId);
        [OperationContract]
        void ClearMessages(string strChatId);
        [OperationContract]
        void ClearOldMessages();
        [OperationContract]
        void MessageStatusToRead(string strMsgId);
    }

    [DataContract]
    public class Member
    {
        [DataMember]
        public string UserId;
        [DataMember]
        public string DisplayName;
        /// <summary>
        /// GetOnlineUsers fills this with a new GUID when it is missing, which also makes it a
        /// valid id for SendMessage.
        /// </summary>
        [DataMember]
        public string ChatId;
        /// <summary>
        /// Recomputed on each GetOnlineUsers call as whether this UserId equals the requested one.
        /// </summary>
        [DataMember]
        public bool CurrentUser;
    }

    [DataContract]
    public class ChatMsg
    {
        [DataMember]
        public string Sender;
        [DataMember]
        public string Receiver;
        [DataMember]
        public string Msg;
        [DataMember]
        public string ChatId;
        [DataMember]
        public DateTime SubmittedDate;
        /// <summary>
        /// 0 - new
        /// 1 - Opened
        /// </summary>
        [DataMember]
        public int Status;
        /// <summary>
        /// The service overwrites this on send, and MessageStatusToRead matches on it.
        /// </summary>
        [DataMember]
        public string MsgId;
    }

    [ServiceContract]
    public interface IOnlineUsersService
    {
        [OperationContract]
        void AddOnlineUser(Member member);
        [OperationContract]
        List<Member> GetOnlineUsers(string strUserId);
        [OperationContract]
        void RemoveOnlieUser(string strUserId);
    }

    public enum ChatMsgStatus
    {
        /// <summary>
        /// Keeps only Status 0 messages, while All keeps any status.
        /// </summary>
        Recent,
        All
    }
}
