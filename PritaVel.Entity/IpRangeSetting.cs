/*
 * One address span given by begin and end IPAddress; RangeType is a plain int, so EnumRangeType
 * values must be cast to and from it.
 */
using System.Net;

namespace PritaVel.Entity
{
    public class IpRangeSetting
    {
        public enum EnumRangeType
        {
            NetworkRange = 0x01,
            IpRange = 0x02,
        }
        public int Id { get; set; }
        public IPAddress IpBegin { get; set; }
        public IPAddress IpEnd { get; set; }
        public int RangeType { get; set; }
    }
}
