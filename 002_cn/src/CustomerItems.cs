/*
 * Groups one customer with the list of items attached to it.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class CustomerItems
{
	public CustomerInfo customer;
	public List<ItemInfo> items;
}
