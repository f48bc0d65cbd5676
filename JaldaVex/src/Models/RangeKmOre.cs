/*
 * Holds four integer lists, DatiOggiOre, DatiOggiKm, DatiAutoOre and DatiAutoKm. The constructor
 * creates none of them, so each starts null.
 */
using System.Collections.Generic;

namespace JaldaVex.Models
{
    public class RangeKmOre
    {
        public RangeKmOre()
        {            
        }
        public List<int> DatiOggiOre { get; set; }
        public List<int> DatiOggiKm { get; set; }
        public List<int> DatiAutoOre { get; set; }
        public List<int> DatiAutoKm { get; set; }
    }
}
