/*
 * At start-up, fills a spec manager with sample data set in the inspector. It sets a fixed title,
 * registers each serialized drawing and then each of that drawing's products, and finally asks the
 * manager to build every UI element. Each product is registered with its drawing's index in the
 * list, straight after that drawing.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace DORRATEC
{
    public class TesterDrawingCreator : MonoBehaviour
    {
        [System.Serializable]
        public class product
        {
            public Texture2D someTex;
            public string prodID;
            public string prodName;
            public string prodNo;
            public string prodCategory;
        }

        [System.Serializable]
        public class drawing
        {
            public string drawID;
            public string drawTitle;
            public string drawProdQty;
            public List<product> products = new List<product>();
        }

        [SerializeField]
        private List<drawing> drawings = new List<drawing>();

        public UIMySpecManager mySpecManager;

        // Start is called before the first frame update
        void Start()
        {
            mySpecManager.specTitle.text = "Best Saved Spec";
            for (int d = 0; d < drawings.Count; d++)
            {
                mySpecManager.SetDrawingData(
                    drawings[d].drawID,
                    drawings[d].drawTitle,
                    drawings[d].drawProdQty);

                for (int p = 0; p < drawings[d].products.Count; p++)
                {
                    // d is the drawing's position in this list, passed so each product is tied to
                    // the drawing registered in the same outer iteration.
                    mySpecManager.SetProductData(d,
                        drawings[d].products[p].prodID,
                        drawings[d].products[p].someTex,
                        drawings[d].products[p].prodName,
                        drawings[d].products[p].prodNo,
                        drawings[d].products[p].prodCategory);
                }
            }

            // Called once, after all drawings and products have been registered.
            mySpecManager.GenerateAllUIElements();
        }
    }
}
