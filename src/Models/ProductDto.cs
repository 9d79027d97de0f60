/*
 * Holds one sellable product variant with its price, cost, stock on hand in QOH, tax rate,
 * duration and display flags.
 */
using System;

namespace MelnoTor.Models;

public class ProductDto
{
	public long Id { get; set; }
	public long ListProductId { get; set; }
	public long FirstCategoryId { get; set; }
	public string Name { get; set; }
	public int DisplayOrder { get; set; }
	public string Details { get; set; }
	public string SKU { get; set; }
	public decimal StandardCost { get; set; }
	public decimal Price { get; set; }
	public bool IsGiftCard { get; set; }
	public decimal QOH { get; set; }
	public bool NonInventory { get; set; }
	public string AvailableQty
	{
		get
		{
			// For example, QOH 4 shows "Available Qty: 4". Zero shows nothing, but a negative
			// value is still shown.
			if (QOH != decimal.Zero)
			{
				return $"Available Qty: {QOH}";
			}
			else
			{
				return string.Empty;
			}
		}
	}
	public TimeSpan Duration { get; set; }

	public decimal SaleTaxRate { get; set; }

	private string imageUri;
	public string ImageUri
	{
		get => imageUri;
		set
		{
			imageUri = value;
			// Setting ImageUri, including during deserialization, forces ShowImage back to true. A
			// JSON false that is read earlier is therefore overwritten.
			showImage = true;
		}
	}

	private bool showImage = true;
	public bool ShowImage
	{
		get => showImage;
		set
		{
			showImage = value;
		}
	}

	public int MinQuantity { get; set; }
	public int MaxQuantity { get; set; }

	private bool showOnApp;
	public bool ShowOnApp
	{
		get => showOnApp;
		set
		{
			showOnApp = value;
		}
	}

	private string printerName;
	public string PrinterName
	{
		get => printerName;
		set
		{
			printerName = value;
		}
	}


	public ProductDto()
	{
		
	}
}
