/*
 * Parses static JSON straight into model objects: boost prices, looked up by boost, and the chest
 * catalogue with its drops. The assembly attribute below turns off xUnit's parallel running for
 * every test class, so tests that share the game's static instances run one at a time.
 */
using Bridalin.Model.StaticData;
using Bridalin.Model.UserData.Items;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DataTests
{
    [Fact]
    public void PricesAreParsedAndFoundByBoost()
    {
        StaticData data = new StaticData();
        // The second entry gives its numbers as strings, yet diamonds still reads as 7.
        data.ParsePrices("{\"prices\":[{\"id\":1,\"name\":\"undo\",\"cracks\":10,\"diamonds\":2,\"give_cracks\":0}," +
                         "{\"id\":5,\"name\":\"change\",\"cracks\":\"20\",\"diamonds\":\"7\",\"give_cracks\":1}]}");

        Assert.Equal(2, data.GetPrice(Inventory.Boosts.Undo).diamonds);
        Assert.Equal("change", data.GetPrice(Inventory.Boosts.ChangeElements).Name);
        Assert.Equal(7, data.GetPrice(Inventory.Boosts.ChangeElements).diamonds);
        Assert.Null(data.GetPrice(Inventory.Boosts.Shuffle));
    }

    [Fact]
    public void ChestCatalogueIsParsedWithItsDropsAndInvalidTextChangesNothing()
    {
        Chests chests = new Chests();
        chests.ParseChests("{\"chests\":[{\"id\":12,\"name\":\"ico1_bronze\",\"slots\":1,\"n_openings\":2,\"price_2\":0,\"price_3\":0,\"price_4\":0," +
                           "\"drops\":[{\"id\":1,\"item_id\":10,\"count\":1,\"chance\":3},{\"id\":2,\"item_id\":4,\"count\":5,\"chance\":1}]}]}");
        chests.ParseChests("not json");

        Chest chest = Assert.Single(chests.chests).Value;
        Assert.Equal("ico1_bronze", chest.Name);
        Assert.Equal(2, chest.NumberOfOpenings);
        Assert.Equal(2, chest.dropTable.Count);
        // For drop 2, item_id maps to ItemId, count to Amount and chance to Count.
        Assert.Equal(4, chest.dropTable[1].ItemId);
        Assert.Equal(5, chest.dropTable[1].Amount);
        Assert.Equal(1, chest.dropTable[1].Count);
    }
}
