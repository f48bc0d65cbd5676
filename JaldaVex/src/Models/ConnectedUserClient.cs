/*
 * Data shapes for links between users. ConnectedUserClient stores a pair of users with per-user
 * waiting and follow flags, the id in ConnectionRequestFromUser, an image URI and a company, and
 * its nested type wraps a list of them. ConnectedUserSimpleClient describes a link from one side,
 * Me against RelatedUser, with integer statuses and display strings for each side, and has its own
 * top-level list wrapper. ConnectToUserClient carries the target user id and an integer State for
 * a connection request.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace JaldaVex.Models
{
    public class ConnectedUserClient
    {
        public ConnectedUserClient()
        { }

        public long Id { get; set; }

        public long UserId1 { get; set; }

        public UserClient User1 { get; set; }

        public long UserId2 { get; set; }

        public UserClient User2 { get; set; }

        public DateTime ConnectedDate { get; set; }

        public long ConnectionRequestFromUser { get; set; }

        public UserClient User3 { get; set; }

        public bool Active { get; set; }

        public bool WaitingUser1 { get; set; }

        public bool WaitingUser2 { get; set; }

        public bool FollowUser1 { get; set; }

        public bool FollowUser2 { get; set; }

        public bool WaitingUser { get; set; }

        public bool FollowUser { get; set; }

        public string ImgUri { get; set; }

        public long CompanyId { get; set; }

        public Company Company { get; set; }

        /// <summary>
        /// This list type is nested, so outside code names it
        /// ConnectedUserClient.ConnectedUserClientList, unlike the top-level list wrapper for the
        /// simple variant.
        /// </summary>
        public class ConnectedUserClientList
        {
            public List<ConnectedUserClient> ListItems { get; set; }
        }
    }

    public class ConnectedUserSimpleClient
    {
        public long Id { get; set; }

        public DateTime ConnectedDate { get; set; }

        public long Me { get; set; }

        public UserClient UserMe { get; set; }

        public long RelatedUser { get; set; }

        public UserClient UserRelatedUser { get; set; }

        public long ConnectionRequestFromUser { get; set; }

        public int MeStatus { get; set; }

        public int RelatedUserStatus { get; set; }

        public string ImgUriRelatedUser { get; set; }

        public string StatusLevel { get; set; }

        public string ColorStatusLevelMe { get; set; }

        public string ColorStatusLevelRelated { get; set; }

        public string TextStatusMe { get; set; }

        public string TextStatusRelated { get; set; }
    }

    public class ConnectedUserSimpleClientList
    {
        public List<ConnectedUserSimpleClient> ListItems { get; set; }
    }

    public class ConnectToUserClient
    {
        public ConnectToUserClient()
        { }

        public long UserIdToConnect { get; set; }

        public int State { get; set; }
    }
}
