/*
 * Space occupancy statuses for search, numbered 1 to 3, with no zero member.
 */
namespace Melvanex.Application.DTO.SpaceAgg
{
    public enum SpaceSearchStatuses
    {
        Vacant = 1,
        Occupied = 2,
        Reserved =3
    }
}
