/*
 * Company record with a numeric id, a Guid string, creation and modification times and contact
 * fields. ConnectedUserClient refers to it through CompanyId and Company.
 */
using System;

namespace JaldaVex.Models
{
    public class Company
    {
        public Company()
        {

        }

        public long Id { get; set; }

        public string Guid { get; set; }

        public DateTime CreationDate { get; set; }

        public DateTime LastModifiedDate { get; set; }

        public string Name { get; set; }

        public string PIVA { get; set; }

        public string Address { get; set; }

        public string City { get; set; }

        public string Province { get; set; }

        public string Email { get; set; }

        public string Phone { get; set; }
    }
}
