using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

/// <summary>
/// Our quick representation of a product and all the relevant things we'd like to display about it
/// </summary>
[RequireComponent(typeof(Button))]
public class ProductInfo : MonoBehaviour
{
    // The id of the product, as it appears in the app store
    public string ProductId;

    [Tooltip("[Optional] Displays the localized title from the app store")]
    public Text titleText;

    [Tooltip("[Optional] Displays the localized description from the app store")]
    public Text descriptionText;

    [Tooltip("[Optional] Displays the localized price from the app store")]
    public Text priceText;

    // Maintains a static list of instances so that we can find them easily
    public static List<ProductInfo> AllInfos = new List<ProductInfo>();

    /// <summary>
    /// The list is static and survives scene changes; the Contains check prevents duplicates if
    /// Awake runs again on the same instance.
    /// </summary>
    private void Awake()
    {
        if (!AllInfos.Contains(this))
        {
            AllInfos.Add(this);
        }
    }

    /// <summary>
    /// Updates the text fields with the Product metadata localized for the current store
    /// </summary>
    /// <param name="product">The Product whose metadata we'd like to display</param>
    public void UpdateText(Product product)
    {
        // A null product leaves the current text untouched; each text field is optional and
        // skipped when unassigned.
        if (product != null)
        {
            if (titleText != null)
            {
                titleText.text = product.metadata.localizedTitle;
            }

            if (descriptionText != null)
            {
                descriptionText.text = product.metadata.localizedDescription;
            }

            if (priceText != null)
            {
                priceText.text = product.metadata.localizedPriceString;
            }
        }
    }
}
