/*
 * Holds one shop level entry and its name, price, preview and buy texts and buttons in public
 * fields for other scripts to set; the class has no behaviour of its own.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ShopLevelButton : MonoBehaviour
{
    public KeyValuePair<string, ShopData.Level> Kvp;

    public TextMeshProUGUI NameText;

    public TextMeshProUGUI PriceText;

    public TextMeshProUGUI PreviewText;

    public TextMeshProUGUI BuyText;

    public MenuButton PreviewButton;

    public MenuButton BuyButton;
}
