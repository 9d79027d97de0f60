/*
 * Holds a category record from the categories endpoint, with a default image and the list products
 * it holds.
 */
using System.Collections.Generic;

namespace MelnoTor.Models
{
	public class CategoryDto
	{
		public CategoryDto()
		{
			ListProducts = new HashSet<ListProductDto>();
		}
		public long Id { get; set; }
		public string Name { get; set; }
		public bool Active { get; set; }
		public int DisplayOrder { get; set; }

		private bool showImage = true;
		public bool ShowImage
		{
			get => showImage;
			set
			{
				showImage = value;
			}
		}

		string image = "category.png";
		public string Image
		{
			get => image;
			set
			{
				image = value;
				// Any Image assignment, including during deserialization, sets ShowImage back to
				// true. So a JSON ShowImage false read before Image is lost.
				showImage = true;
			}
		}

		public virtual ICollection<ListProductDto> ListProducts { get; set; }
	}
}
