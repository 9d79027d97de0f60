/*
 * Groups ProductDto variants under one listed product and derives its lowest price and total stock
 * from them.
 */
using System.Collections.Generic;
using System.Linq;

namespace MelnoTor.Models;

public class ListProductDto
{
	public ListProductDto()
	{
		Products = new HashSet<ProductDto>();
		Categories = new HashSet<CategoryDto>();
	}

	public long Id { get; set; }
	public string Name { get; set; }
	public int DisplayOrder { get; set; }
	public string ImageUri { get; set; }
	public string Details { get; set; }
	public bool Active { get; set; }
	public bool NonInventory { get; set; }
	public bool Customizable { get; set; }
	public bool IsGiftCard { get; set; }
	public string PrinterName { get; set; }

	public decimal LowestPrice
	{
		get
		{
			// For example, variant prices 5.00 and 3.50 give 3.50, and an empty Products
			// collection gives 0.
			var Lowest = Products.OrderBy(x => x.Price).FirstOrDefault();
			if (Lowest != null)
			{
				return Lowest.Price;
			}
			else
			{
				return decimal.Zero;
			}
		}
	}

	/// <summary>
	/// Adds QOH over every variant, so an empty collection gives 0 and negative quantities lower
	/// the total.
	/// </summary>
	public decimal AvailableQuantity => Products.Sum(x => x.QOH);

	public virtual ICollection<ProductDto> Products { get; set; }

	public virtual ICollection<CategoryDto> Categories { get; set; }
}
