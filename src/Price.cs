/*
 * A plain record for a price entry holding an id, a name, and crack and diamond amounts.
 */
using Bridalin.Model;
using Bridalin.Model.StaticData.Items;
using UnityEngine;

public class Price  {

	public int id;

	public string Name;

	public int cracks;
	public int diamonds;
	public int give_cracks;
}
