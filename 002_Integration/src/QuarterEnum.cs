/*
 * Names the four quarters as values 1 to 4, so zero matches none of them.
 */
using System.Runtime.Serialization;

namespace Integration
{
    [DataContract(Name = "QuarterEnum")]
    public enum QuarterEnum
    {
        [EnumMember]
        Q1 = 1,
        [EnumMember]
        Q2 = 2,
        [EnumMember]
        Q3 = 3,
        [EnumMember]
        Q4 = 4,
        Quarter_1 = Q1, Quarter_2 = Q2, Quarter_3 = Q3, Quarter_4 = Q4,
    }
}
