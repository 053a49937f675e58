/*
 * On Awake, spawns each listed prefab under this transform, registers it with the sibling
 * DrawingObject without product data, connects the products through the scene's rules engine, then
 * places the drawing at the world origin.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DORRATEC {
    public class DrawingObjectTester : MonoBehaviour {

        protected ProductConnectionsRulesEngine connectionsRulesEngine;
        protected WorldPlacementRulesEngine worldPlacementRulesEngine;

        public List<GameObject> ProductsPrefabs;

        protected DrawingObject drawingObject;
        protected void Awake() {
            drawingObject = GetComponent<DrawingObject>();

            connectionsRulesEngine = FindObjectOfType<ProductConnectionsRulesEngine>();
            worldPlacementRulesEngine = FindObjectOfType<WorldPlacementRulesEngine>();

            foreach (var prefab in ProductsPrefabs) {
                // A null prefab entry returns from Awake at once, so no later prefab is added and
                // assembly and placement are skipped.
                if (prefab == null) {
                    return;
                }
                drawingObject.AddProductObject(null, Instantiate(prefab, Vector3.zero, Quaternion.identity, transform));
            }

            drawingObject.Assemble(connectionsRulesEngine);

            worldPlacementRulesEngine.PlaceDrawingInWorld(drawingObject, Vector3.zero);
        }
    }
}
