/*
 * Data for one entry of a ranked list of users, built from a UserClient plus vehicle, position and
 * image fields; the nested class wraps the list.
 */
using System;
using System.Collections.Generic;

namespace JaldaVex.Models
{
    public class UserTopTenClient
    {
        public UserTopTenClient()
        {            
        }

        /// <summary>
        /// Copies only Id, Name, LastName and Nickname, so the vehicle fields, Position and
        /// ImgCircle stay unset.
        /// </summary>
        public UserTopTenClient(UserClient user)
        {
            this.Id = user.Id;
            this.Name = user.Name;
            this.LastName = user.LastName;
            this.Nickname = user.Nickname;
        }

        public Int64 Id { get; set; }
        public string Name { get; set; }
        public string LastName { get; set; }

        public string VehicleModel { get; set; }
        public string VehicleBrand { get; set; }

        /// <summary>
        /// First letter of LastName, uppercased and followed by a dot, so "xyz" gives "X."; it is
        /// empty when LastName is null or empty.
        /// </summary>
        public string LastNameChar  { get { if (!string.IsNullOrEmpty(this.LastName)) {  return this.LastName.Substring(0, 1).ToUpper() + "."; } else { return ""; }} }
        public string Nickname { get; set; }

        public Int32 Position { get; set; }

        /// <summary>
        /// Immagine profilo (base64)
        /// </summary>
        public string ImgCircle
        {
            get;
            set;
        }

        public class UserTopTenClientList
        {
            #region Properties
            public List<UserTopTenClient> ListItems { get; set; }
            #endregion
        }


    }
}
