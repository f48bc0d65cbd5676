/*
 * Generic request envelope: an entity name with an id, a payload object, filter values and paging
 * values.
 */
using System;

namespace JaldaVex.Models
{
    public class ParamsIn
    {
        public ParamsIn()
        {
        }

        /// <summary>
        /// Id-only form: EntityJson becomes an empty string rather than null, and Page and PageSize
        /// are 0. No constructor sets FilterJson, strFilters or CountItems, so they keep their
        /// defaults.
        /// </summary>
        public ParamsIn(long id, string entityName)
        {
            Id = id;
            EntityName = entityName;
            EntityJson = String.Empty;
            Page = 0;
            PageSize = 0;
        }

        public ParamsIn(long id, string entityName, Object entityJson)
        {
            Id = id;
            EntityName = entityName;
            EntityJson = entityJson;
            Page = 0;
            PageSize = 0;
        }


        /// <summary>
        /// Paging form: Id is 0 and EntityJson is an empty string.
        /// </summary>
        public ParamsIn(string entityName, int page, int pageSize)
        {
            Id = 0;
            EntityName = entityName;
            EntityJson = String.Empty;
            Page = page;
            PageSize = pageSize;
        }

        public long Id { get; set; }

        public string EntityName { get; set; }

        public Object EntityJson { get; set; }

        public Object FilterJson { get; set; }

        public string strFilters { get; set; }

        public Int32 CountItems { get; set; }

        public int Page { get; set; }

        public int PageSize { get; set; }
    }
}
