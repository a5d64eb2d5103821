using System.Collections.Generic;
using UnityEngine;
using LitJson;
using TinyJpegDecoder;

public class CustomerItems
{
	public CustomerInfo customer;
	public List<ItemInfo> items;
}
