/*
 * Plain carrier pairing a role's numeric Id with its Name.
 */
namespace Melvanex.Application.DTO.RoleAgg
{
    public class RoleDTO
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
