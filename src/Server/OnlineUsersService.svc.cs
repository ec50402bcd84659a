/*
 * Tracks online members in one in-memory list shared by every call through the single service
 * instance. Adding a UserId that is already listed is ignored. Listing fills in missing chat ids
 * and flags the caller, and removal drops members by UserId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Channels;
using System.ServiceModel;

namespace ChatServiceLibrary
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    class OnlineUsersService : IOnlineUsersService
    {
        List<Member> lstMembers = new List<Member>();
        public void AddOnlineUser(Member member)
        {
            if (lstMembers.FindAll(m => m.UserId == member.UserId).Count <= 0)
                lstMembers.Add(member);
        }

        public List<Member> GetOnlineUsers(string strUserId)
        {
            foreach (var m in lstMembers)
            {
                // The generated id is stored on the shared member, so later calls return the same
                // ChatId.
                m.ChatId = m.ChatId ?? Guid.NewGuid().ToString();
                if (m.UserId == strUserId)
                    m.CurrentUser = true;
                else
                    m.CurrentUser = false;
            }
            return lstMembers;
        }

        public void RemoveOnlieUser(string strUserId)
        {
            lstMembers.RemoveAll(om => om.UserId.Equals(strUserId));
        }
    }
}
