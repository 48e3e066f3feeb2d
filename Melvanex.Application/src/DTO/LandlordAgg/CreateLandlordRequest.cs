/*
 * Landlord input and output shapes. The request validates name, notes, broker, industry and nested
 * location through data annotations; the DTOs return the stored values. Each class's ToString
 * appends labelled fields with no separator, which makes "Name: AShortName: B" for names A and B.
 */
using System.ComponentModel.DataAnnotations;
using Melvanex.Application.DTO.LocationAgg;

namespace Melvanex.Application.DTO.LandlordAgg
{
    public class CreateLandlordRequest
    {
        [Required]
        [StringLength(255)]
        public string Name { get; set; }

        [StringLength(100)]
        public string ShortName { get; set; }

        [StringLength(500)]
        public string Notes { get; set; }

        /// <summary>
        /// Range skips null, so an omitted broker passes; a given BrokerId must be 1 or more.
        /// </summary>
        [Range(1, int.MaxValue)]
        public int? BrokerId { get; set; }

        /// <summary>
        /// Required cannot reject a non-nullable int, so an omitted value binds as 0 and is caught
        /// only by the Range check.
        /// </summary>
        [Required]
        [Range(1, int.MaxValue)]
        public int IndustryId { get; set; }

        public UpdateLocationDTO Location { get; set; }

        /// <summary>
        /// Location is interpolated through its own ToString; a null Location adds an empty string,
        /// not an error.
        /// </summary>
        public override string ToString()
        {
            var message = $"Name: {Name}";
            message += $"ShortName: {ShortName}";
            message += $"ShortName: {ShortName}";
            message += $"IndustryId: {IndustryId}";
            message += $"BrokerId: {BrokerId}";
            message += $"Notes: {Notes}";
            message += $"{Location}";
            return message;
        }
    }

    /// <summary>
    /// Minimal landlord reference; LandlordDTO extends it with notes, broker, industry and
    /// location.
    /// </summary>
    public class LandlordShortDTO
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }

        public override string ToString()
        {
            return $"Name: {Name}" +
                   $"ShortName: {ShortName}";
        }
    }

    public class LandlordDTO : LandlordShortDTO
    {
        public string Notes { get; set; }

        public int BrokerId { get; set; }
        public int IndustryId { get; set; }
        public LocationDTO Location { get; set; }

        public override string ToString()
        {
            var message = $"Name: {Name}";
            message += $"ShortName: {ShortName}";
            message += $"IndustryId: {IndustryId}";
            message += $"BrokerId: {BrokerId}";
            message += $"Notes: {Notes}";
            message += $"{Location}";
            return message;
        }
    }
}
