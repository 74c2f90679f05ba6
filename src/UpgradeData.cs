using System;

/// <summary>
/// One stock of an upgrade: how many the player holds and its price in coins.
/// </summary>
[Serializable]
public class UpgradeData
{
    protected int type;

    protected int amount;

    protected int price;

    public UpgradeData(int type, int amount, int price)
    {
        this.type = type;
        this.amount = amount;
        this.price = price;
    }

    public int Amount
    {
        get { return amount; }
        set { amount = value; }
    }

    public int Price
    {
        get { return price; }
    }
}
