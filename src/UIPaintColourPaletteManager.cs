/*
 * Loads six colour palettes (white, gray, red, yellow, green, blue) from JSON files in
 * StreamingAssets, regroups each into rows of eight parsed colours, and shows one palette at a
 * time on a shared set of paint tiles. Awake must run first: it builds the matrices, tints the six
 * tab images, creates one tile per white palette entry and opens tab 0. Switching tabs recolours
 * the same tiles and a gradient bar from the chosen matrix. The highlight marker is moved to any
 * tile whose colour equals the one assigned to tabsMaterialManager's current surface. Selecting a
 * tile forwards its colour and name to tabsMaterialManager.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class UIPaintColourPaletteManager : MonoBehaviour
{
    /// <summary>
    /// File names are this prefix plus the palette name plus ".json", for example
    /// ColourPalette_DB_Red.json.
    /// </summary>
    private const string jsonName = "ColourPalette_DB_";

    [System.Serializable]
    public class PaintColourPaletteResult
    {
        public PaintColourPalette[] list;
    }

    [System.Serializable]
    public class PaintColourPalette
    {
        public string ColourValue;
        public string ColourName;
    }

    [System.Serializable]
    public class PaintColourObject
    {
        /// <summary>
        /// The parsed form of one palette entry, holding a Unity Color instead of the stored
        /// string.
        /// </summary>
        public Color colourValue;
        public string colourName;

        public PaintColourObject(string name, Color value)
        {
            colourName = name;
            colourValue = value;
        }
    }

    private PaintColourPaletteResult whitePalette;
    private PaintColourPaletteResult grayPalette;
    private PaintColourPaletteResult redPalette;
    private PaintColourPaletteResult yellowPalette;
    private PaintColourPaletteResult greenPalette;
    private PaintColourPaletteResult bluePalette;

    /// <summary>
    /// The outer list holds rows, and each row holds eight consecutive entries from the palette
    /// file.
    /// </summary>
    private List<List<PaintColourObject>> whitePaletteMatrix;
    private List<List<PaintColourObject>> grayPaletteMatrix;
    private List<List<PaintColourObject>> redPaletteMatrix;
    private List<List<PaintColourObject>> yellowPaletteMatrix;
    private List<List<PaintColourObject>> greenPaletteMatrix;
    private List<List<PaintColourObject>> bluePaletteMatrix;

    /// <summary>
    /// These tiles are created once in Awake and reused by every tab, so their count is the white
    /// palette's length.
    /// </summary>
    public List<UIPaintSelector> paintTiles = new List<UIPaintSelector>();

    public GameObject paintTilePrefab;
    public Transform paintTilesContainer;
    public GameObject tileHighlight;
    public Scrollbar horizontalScrollbar;
    public Scrollbar verticalScrollbar;

    public UITabsMaterialManager tabsMaterialManager;
    public List<Image> tabsColours;
    public List<Button> tabs;
    public string selectedTab;
    public Image gradientBar;

    private async void Awake()
    {
        // Files are read synchronously from StreamingAssets. An exception here ends Awake before
        // the tiles are built.
        string json = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, jsonName + "White.json"));
        // JsonUtility cannot parse a top-level array, so the file content is wrapped as the "list"
        // field of an object matching PaintColourPaletteResult.
        whitePalette = JsonUtility.FromJson<PaintColourPaletteResult>("{\"list\":" + json + "}");
        json = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, jsonName + "Gray.json"));
        grayPalette = JsonUtility.FromJson<PaintColourPaletteResult>("{\"list\":" + json + "}");
        json = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, jsonName + "Red.json"));
        redPalette = JsonUtility.FromJson<PaintColourPaletteResult>("{\"list\":" + json + "}");
        json = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, jsonName + "Yellow.json"));
        yellowPalette = JsonUtility.FromJson<PaintColourPaletteResult>("{\"list\":" + json + "}");
        json = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, jsonName + "Green.json"));
        greenPalette = JsonUtility.FromJson<PaintColourPaletteResult>("{\"list\":" + json + "}");
        json = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, jsonName + "Blue.json"));
        bluePalette = JsonUtility.FromJson<PaintColourPaletteResult>("{\"list\":" + json + "}");

        // The matrices must exist before the tab tints and OnColourTabPress, which both index into
        // them. Each tab takes its palette's entry at row 4, column 4.
        SetAllColourMatrices();

        // Set tab colour ui
        tabsColours[0].color = whitePaletteMatrix[4][4].colourValue;
        tabsColours[1].color = grayPaletteMatrix[4][4].colourValue;
        tabsColours[2].color = redPaletteMatrix[4][4].colourValue;
        tabsColours[3].color = yellowPaletteMatrix[4][4].colourValue;
        tabsColours[4].color = greenPaletteMatrix[4][4].colourValue;
        tabsColours[5].color = bluePaletteMatrix[4][4].colourValue;

        // Initial Tile set to display
        for (int i = 0; i < whitePalette.list.Length; i++)
        {
            // One tile is created for each white palette entry.
            GameObject newPaintTile = Instantiate(paintTilePrefab, paintTilesContainer);
            // The suffix is the container's child count minus one, so the first tile in an empty
            // container is named PAINT_IMG_Tile_0.
            newPaintTile.name = "PAINT_IMG_Tile_" + (paintTilesContainer.childCount - 1).ToString();
            paintTiles.Add(newPaintTile.GetComponent<UIPaintSelector>());
            // Gives the tile a back-reference so it can call OnSelectPaintTile.
            paintTiles[i].uiPaintColourPaletteManager = this;
        }
        // Opening the white tab gives the new tiles their first colours and coordinates.
        OnColourTabPress(0);
    }

    private void SetAllColourMatrices()
    {
        SetColourMatrix(whitePalette, ref whitePaletteMatrix);
        SetColourMatrix(grayPalette, ref grayPaletteMatrix);
        SetColourMatrix(redPalette, ref redPaletteMatrix);
        SetColourMatrix(yellowPalette, ref yellowPaletteMatrix);
        SetColourMatrix(greenPalette, ref greenPaletteMatrix);
        SetColourMatrix(bluePalette, ref bluePaletteMatrix);
    }

    private void SetColourMatrix(PaintColourPaletteResult colourPalette, ref List<List<PaintColourObject>> colourMatrix)
    {
        colourMatrix = new List<List<PaintColourObject>>();
        // Rows are counted with integer division, so for example 72 entries give 9 rows.
        for (int i = 0; i < colourPalette.list.Length / 8; i++)
        {
            colourMatrix.Add(new List<PaintColourObject>());
        }
        for (int i = 0; i < colourPalette.list.Length; i++)
        {
            // Parses HTML colour strings such as "#RRGGBB".
            ColorUtility.TryParseHtmlString(colourPalette.list[i].ColourValue, out Color colour);
            // i / 8 is already integer division, so entry 19 goes to row 2 as that row's fourth
            // colour.
            int x = Mathf.FloorToInt(i / 8);
            colourMatrix[x].Add(new PaintColourObject(colourPalette.list[i].ColourName, colour));
        }
    }

    public void OnColourTabPress(int tab)
    {
        // The highlight starts hidden and is shown again by SetColoursFromMatrix only if a tile
        // matches the current surface's colour.
        tileHighlight.SetActive(false);
        for (int i = 0; i < tabs.Count; i++)
        {
            if (i == tab)
            {
                // The open tab is made non-interactable and every other tab interactable.
                tabs[i].interactable = false;
            }
            else
            {
                tabs[i].interactable = true;
            }
        }

        // A tab value outside 0 to 5 only changes the button states.
        switch (tab)
        {
            case 0:
                SetColoursFromMatrix(whitePaletteMatrix);
                break;
            case 1:
                SetColoursFromMatrix(grayPaletteMatrix);
                break;
            case 2:
                SetColoursFromMatrix(redPaletteMatrix);
                break;
            case 3:
                SetColoursFromMatrix(yellowPaletteMatrix);
                break;
            case 4:
                SetColoursFromMatrix(greenPaletteMatrix);
                break;
            case 5:
                SetColoursFromMatrix(bluePaletteMatrix);
                break;
        }
    }

    public void SetColoursFromMatrix(List<List<PaintColourObject>> colourMatrix)
    {
        // The bar's material is copied, so setting these colours does not alter the material it
        // was using before.
        Material tempMaterial = new Material(gradientBar.material);
        // The gradient reads column 4 of rows 0, 4 and 8, so every palette needs at least nine
        // rows.
        tempMaterial.SetColor("_ColourLeft", colourMatrix[0][4].colourValue);
        tempMaterial.SetColor("_ColourMid", colourMatrix[4][4].colourValue);
        tempMaterial.SetColor("_ColourRight", colourMatrix[8][4].colourValue);
        gradientBar.material = tempMaterial;

        for (int i = 0; i < colourMatrix.Count; i++)
        {
            for (int j = 0; j < colourMatrix[i].Count; j++)
            {
                // The tile index is the row number times the row length. With rows of eight, row
                // 2, column 3 maps to tile 19.
                int index = i * colourMatrix[i].Count;
                // The (row, column) coordinate is stored on the tile for ShowHighlightedPaintTile.
                paintTiles[index + j].SetColour(colourMatrix[i][j].colourValue, colourMatrix[i][j].colourName, new Vector2Int(i, j));
                if (tabsMaterialManager.currentSurface != null)
                {
                    // This is exact Color equality. If several tiles match, the marker ends on the
                    // last one.
                    if (tabsMaterialManager.currentSurface.assignedColor == colourMatrix[i][j].colourValue)
                    {
                        tileHighlight.SetActive(true);
                        tileHighlight.transform.position = paintTiles[index + j].transform.position;
                    }
                }
            }
        }
    }

    public async void HighlightPaintTile()
    {
        await new WaitForEndOfFrame();
        tileHighlight.SetActive(false);
        // Only the tiles of the currently displayed tab are searched.
        for (int i = 0; i < paintTiles.Count; i++)
        {
            if (tabsMaterialManager.currentSurface != null)
            {
                if (tabsMaterialManager.currentSurface.assignedColor == paintTiles[i].paintColour)
                {
                    tileHighlight.SetActive(true);
                    tileHighlight.transform.position = paintTiles[i].transform.position;
                }
            }
        }
    }

    public async void ShowHighlightedPaintTile()
    {
        await new WaitForEndOfFrame();
        // The local function below writes these through closure capture. If no tile matches, they
        // stay at 0.
        float posX = 0, posY = 0;
        FindHighlightedTile();
        // The horizontal value is the row index over the white palette's row count minus one, so
        // row 4 of 9 gives 0.5. The vertical value is inverted, so column 0 gives 1 and column 7
        // of 8 gives 0.
        horizontalScrollbar.value = posX / ((whitePaletteMatrix.Count - 1) * 1.0f);
        verticalScrollbar.value = 1 - (posY / ((whitePaletteMatrix[0].Count - 1) * 1.0f));

        void FindHighlightedTile()
        {
            // Opens each of the six tabs in turn and stops at the first match, leaving that tab
            // displayed. With no match, the blue tab stays open and the highlight stays hidden.
            for (int i = 0; i < 6; i++)
            {
                OnColourTabPress(i);
                for (int j = 0; j < paintTiles.Count; j++)
                {
                    if (tabsMaterialManager.currentSurface != null)
                    {
                        if (tabsMaterialManager.currentSurface.assignedColor == paintTiles[j].paintColour)
                        {
                            tileHighlight.SetActive(true);
                            tileHighlight.transform.position = paintTiles[j].transform.position;
                            posX = paintTiles[j].matrixCoord.x;
                            posY = paintTiles[j].matrixCoord.y;
                            return;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called by a tile with its world position, colour and name.
    /// </summary>
    public void OnSelectPaintTile(Vector2 pos, Color colour, string name)
    {
        tileHighlight.SetActive(true);
        tileHighlight.transform.position = pos;
        tabsMaterialManager.SelectPaintTile(colour, name);
    }
}
