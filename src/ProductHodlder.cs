/*
 * Holds a premium shop button's count and price labels, its Button and product id.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProductHodlder : MonoBehaviour
{
    public Text textCount;
    public Text priceText;

    public Button button;

    public int id;

    public void Setup(string text1, string text2)
    {
        textCount.text = text1;
        priceText.text = text2;
    }
}
