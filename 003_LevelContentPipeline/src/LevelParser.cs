/*
 * Turns level text into a PipeLevel by scanning for '[' and checking which key follows it. Simple
 * keys take the text between the next '{' and '}' and convert it to a number, boolean or color.
 * SpriteLayer and TileLayer keys take their whole brace block and split it into parenthesized
 * groups that build one layer each. All values collect in local variables, defaults included, and
 * the level is built once at the end. Keys are read in text order and later ones can depend on
 * earlier ones: a tile layer sizes its grid from the Width and Height seen before it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace LevelContentPipeline {
    public class LevelParser {
        public static PipeLevel ParseLevel(string input) {
            // These are the defaults used when a key is missing: empty name, zero sizes and
            // counts, collision layer -1, not persistent and a white background.
            string LName = "";
            int LWidth = 0,
                LHeight = 0,
                LLayerCount = 0,
                LDefSpriteLayer = 0,
                LDefCollisionLayer = -1;
            bool LPersistent = false;
            Color LBackgroundColor = Color.White;
            List<PipeLayer> LLayers = new List<PipeLayer>();

            for(int i = 0; i < input.Length; i++) { //Advance through the code character by character.
                if(input[i] == '[') { //This means there's an expression. Check which if there's any matching names.

                    // The text right after '[' is compared case-sensitively with each key, and
                    // whatever sits between the key and the first '{' is skipped, so
                    // '[Name]{Castle}' gives 'Castle'. Because 'DefaultSpriteLayer' begins
                    // differently from 'SpriteLayer', the longer key never triggers the layer
                    // branch. A repeated key overwrites the earlier value.
                    if(input.Substring(i + 1).StartsWith("Name")) {
                        bool gettingVar = false;
                        string output = "";
                        for(int a = i; a < input.Length; a++) {
                            if(gettingVar) {
                                if(input[a] == '}') {
                                    // Moving i onto the closing brace makes the outer loop resume
                                    // after the value, so characters inside it are never taken for
                                    // another '['. With no closing brace, i stays where it is and
                                    // the value runs to the end of the input.
                                    i = a;
                                    break;
                                } else {
                                    output += input[a].ToString();
                                }
                            } else {
                                if (input[a] == '{') {
                                    gettingVar = true;
                                }
                            }
                        }
                        // Spaces inside the braces are kept as part of the name.
                        LName = output;
                    }
                    if(input.Substring(i + 1).StartsWith("Width")) {
                        bool gettingVar = false;
                        string output = "";
                        for(int a = i; a < input.Length; a++) {
                            if(gettingVar) {
                                if(input[a] == '}') {
                                    i = a;
                                    break;
                                } else {
                                    output += input[a].ToString();
                                }
                            } else {
                                if (input[a] == '{') {
                                    gettingVar = true;
                                }
                            }
                        }
                        // Convert.ToInt32 accepts surrounding whitespace but throws
                        // FormatException on empty or non-numeric text such as '{}' or '{wide}',
                        // which aborts the whole parse.
                        LWidth = Convert.ToInt32(output);
                    }
                    if(input.Substring(i + 1).StartsWith("Height")) {
                        bool gettingVar = false;
                        string output = "";
                        for(int a = i; a < input.Length; a++) {
                            if(gettingVar) {
                                if(input[a] == '}') {
                                    i = a;
                                    break;
                                } else {
                                    output += input[a].ToString();
                                }
                            } else {
                                if (input[a] == '{') {
                                    gettingVar = true;
                                }
                            }
                        }
                        LHeight = Convert.ToInt32(output);
                    }
                    if(input.Substring(i + 1).StartsWith("Persistent")) {
                        bool gettingVar = false;
                        string output = "";
                        for(int a = i; a < input.Length; a++) {
                            if(gettingVar) {
                                if(input[a] == '}') {
                                    i = a;
                                    break;
                                } else {
                                    output += input[a].ToString();
                                }
                            } else {
                                if (input[a] == '{') {
                                    gettingVar = true;
                                }
                            }
                        }
                        // Convert.ToBoolean accepts 'true' or 'false' in any letter case; any
                        // other text throws FormatException.
                        LPersistent = Convert.ToBoolean(output);
                    }
                    if(input.Substring(i + 1).StartsWith("LayerCount")) {
                        bool gettingVar = false;
                        string output = "";
                        for(int a = i; a < input.Length; a++) {
                            if(gettingVar) {
                                if(input[a] == '}') {
                                    i = a;
                                    break;
                                } else {
                                    output += input[a].ToString();
                                }
                            } else {
                                if (input[a] == '{') {
                                    gettingVar = true;
                                }
                            }
                        }
                        // LayerCount comes only from this key and is not compared with the number
                        // of layer blocks the parse actually finds.
                        LLayerCount = Convert.ToInt32(output);
                    }
                    if(input.Substring(i + 1).StartsWith("DefaultSpriteLayer")) {
                        bool gettingVar = false;
                        string output = "";
                        for(int a = i; a < input.Length; a++) {
                            if(gettingVar) {
                                if(input[a] == '}') {
                                    i = a;
                                    break;
                                } else {
                                    output += input[a].ToString();
                                }
                            } else {
                                if (input[a] == '{') {
                                    gettingVar = true;
                                }
                            }
                        }
                        // The sprite and collision layer numbers are stored as given, with no
                        // check against the layers found.
                        LDefSpriteLayer = Convert.ToInt32(output);
                    }
                    if(input.Substring(i + 1).StartsWith("DefaultCollisionLayer")) {
                        bool gettingVar = false;
                        string output = "";
                        for(int a = i; a < input.Length; a++) {
                            if(gettingVar) {
                                if(input[a] == '}') {
                                    i = a;
                                    break;
                                } else {
                                    output += input[a].ToString();
                                }
                            } else {
                                if (input[a] == '{') {
                                    gettingVar = true;
                                }
                            }
                        }
                        LDefCollisionLayer = Convert.ToInt32(output);
                    }
                    // Expects '{R,G,B}': the first comma ends R, the second ends G and the closing
                    // brace ends B, so '{100,149,237}' gives R 100, G 149, B 237.
                    if(input.Substring(i + 1).StartsWith("BackgroundColor")) {
                        bool gettingVar = false;
                        string output = "";
                        int R = 0,
                            G = 0,
                            B = 0;
                        int cntr = 0;
                        for(int a = i; a < input.Length; a++) {
                            if(gettingVar) {
                                if(input[a] == '}') {
                                    B = Convert.ToInt32(output);
                                    i = a;
                                    break;
                                }
                                if(input[a] == ',') {
                                    switch(cntr) {
                                        case 0:
                                            R = Convert.ToInt32(output);
                                            break;
                                        case 1:
                                            G = Convert.ToInt32(output);
                                            break;
                                    }
                                    cntr++;
                                    output = "";
                                } else {
                                    output += input[a].ToString();
                                }
                            } else {
                                if (input[a] == '{') {
                                    gettingVar = true;
                                }
                            }
                        }
                        // With fewer parts, the components not reached stay 0, so '{100}' sets
                        // only B, to 100.
                        LBackgroundColor = new Color(R, G, B);
                    }
                    // The whole block between '{' and '}' is copied, newlines included, and then
                    // split into parenthesized groups; text outside parentheses is ignored.
                    if(input.Substring(i + 1).StartsWith("SpriteLayer")) {
                        bool gettingVar = false;
                        string output = "";
                        List<PipeObject> objects = new List<PipeObject>();
                        for(int a = i; a < input.Length; a++) {
                            if(gettingVar) {
                                if(input[a] == '}') {
                                    i = a;
                                    break;
                                }
                                output += input[a].ToString();
                            } else {
                                if (input[a] == '{') {
                                    gettingVar = true;
                                }
                            }
                        }
                        string layerName = "";
                        gettingVar = false;
                        int partCntr = 0;
                        int cntr = 0;
                        string current = "";
                        int index = 0, X = 0, Y = 0;
                        string custom = "";
                        // The first group is the layer name, and each later group is one object
                        // written as (index,X,Y) or (index,X,Y,custom). For example,
                        // '{(Enemies)(2,64,32)(5,0,0,door)}' gives layer 'Enemies' with object 2
                        // at 64,32 and empty custom text, and object 5 at 0,0 with custom 'door'.
                        for(int a = 0; a < output.Length; a++) {
                            if(gettingVar) {
                                if (output[a] == ')') {
                                    if (partCntr == 0) {
                                        layerName = current;
                                        partCntr++;
                                    } else {
                                        // With exactly three values the closing part is Y and
                                        // custom stays empty; with four it is the custom text, and
                                        // Y was already set at the third comma.
                                        if(cntr == 2) Y = Convert.ToInt32(current);
                                        else custom = current;
                                        PipeObject obj = new PipeObject(index, X, Y);
                                        obj.customString = custom;
                                        objects.Add(obj);
                                        custom = "";
                                    }

                                    // Resetting the comma counter for each group lets every object
                                    // start again at index.
                                    cntr = 0;
                                    gettingVar = false;
                                    current = "";
                                } else {
                                    // Commas split only object groups, so a name group keeps its
                                    // commas. In an object group, commas past the third match no
                                    // case and discard the text before them, so a custom string
                                    // keeps only what follows its last comma.
                                    if (output[a] == ',' && partCntr != 0) {
                                        switch(cntr) {
                                            case 0:
                                                index = Convert.ToInt32(current);
                                                break;
                                            case 1:
                                                X = Convert.ToInt32(current);
                                                break;
                                            case 2:
                                                Y = Convert.ToInt32(current);
                                                break;
                                        }
                                        cntr++;
                                        current = "";
                                    } else {
                                        current += output[a].ToString();
                                    }
                                }
                            } else {
                                if (output[a] == '(') {
                                    gettingVar = true;
                                }
                            }
                        }

                        // The layer is added even when no groups are found, which gives an unnamed
                        // layer with no objects.
                        LLayers.Add(new PipeObjectLayer(layerName, objects));
                    }
                    // Newlines are dropped from the block. The groups must come in the order
                    // (name)(tileWidth,tileHeight)(texturePath)(tile values), and partCntr counts
                    // which group is being read.
                    if(input.Substring(i + 1).StartsWith("TileLayer")) {
                        bool gettingVar = false;
                        string output = "";
                        for(int a = i; a < input.Length; a++) {
                            if(gettingVar) {
                                if(input[a] == '}') {
                                    i = a;
                                    break;
                                }
                                if(input[a] != '\n') {
                                    output += input[a].ToString();
                                }
                            } else {
                                if (input[a] == '{') {
                                    gettingVar = true;
                                }
                            }
                        }

                        string current = "";
                        gettingVar = false;
                        int cntr = 0,
                            partCntr = 0,
                            tileGridWidth = 0,
                            tileGridHeight = 0;

                        string layerName = "", texPath = "";

                        int tileWidth = 0, tileHeight = 0;
                        // Holds a single zero if no texture group is reached, since the real size
                        // is only known after that group.
                        int[] tileGrid = new int[1];

                        for (int a = 0; a < output.Length; a ++ ) {
                            if(gettingVar) {
                                if(output[a] == ')') {
                                    switch(partCntr) {
                                        case 0:
                                            layerName = current;
                                            break;
                                        case 1:
                                            tileHeight = Convert.ToInt32(current);
                                            break;
                                        case 2:
                                            texPath = current;
                                            // The grid size is the level size divided by the tile
                                            // size, rounded up: a level 250 wide with 32-pixel
                                            // tiles needs ceil(7.8125) = 8 columns. This uses
                                            // LWidth and LHeight as parsed so far, so Width and
                                            // Height must come before this layer in the text.
                                            tileGridWidth = (int)Math.Ceiling((float)LWidth / (float)tileWidth);
                                            tileGridHeight = (int)Math.Ceiling((float)LHeight / (float)tileHeight);
                                            // The tile values that follow must not exceed this
                                            // count, or storing them throws
                                            // IndexOutOfRangeException; missing values stay 0.
                                            tileGrid = new int[tileGridWidth * tileGridHeight];
                                            break;
                                        case 3:
                                            // The last value has no trailing comma, so it is
                                            // stored at the current index without advancing;
                                            // '(4,0,7)' fills slots 0, 1 and 2 with 4, 0 and 7.
                                            tileGrid[cntr] = Convert.ToInt32(current);
                                            break;
                                    }
                                    gettingVar = false;
                                    // Groups after the tile values push partCntr past 3 and match
                                    // no case, so they are ignored.
                                    partCntr++;
                                    current = "";
                                } else {
                                    // A comma in the name or texture group matches no case and
                                    // only clears current, so just the text after the last comma
                                    // is kept.
                                    if (output[a] == ',') {
                                        switch(partCntr) {
                                            case 1:
                                                tileWidth = Convert.ToInt32(current);
                                                break;
                                            case 3:
                                                tileGrid[cntr] = Convert.ToInt32(current); cntr++;
                                                break;
                                        }
                                        current = "";
                                    } else {
                                        current += output[a].ToString();
                                    }
                                }
                            } else {
                                if (output[a] == '(') {
                                    gettingVar = true;
                                }
                            }
                        }
                        // Layers are appended in the order their blocks appear, and that is the
                        // order in which they are written and read back.
                        LLayers.Add(new PipeTileLayer(layerName, texPath, tileWidth, tileHeight, tileGridWidth, tileGridHeight, tileGrid));
                    }
                }
            }
            return new PipeLevel(LName, LWidth, LHeight, LPersistent, LLayerCount, LDefSpriteLayer, LDefCollisionLayer, LBackgroundColor, LLayers);
        }
    }
}
