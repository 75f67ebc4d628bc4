/*
 * Generates one random 5x5 shape for each ClientComandEnum value and searches the player's drawn
 * grid for those shapes. Start allocates the board and fills spellList in enum order, so a spell's
 * index is also its command value. RecognizeSpells reads live marks from the PatternInput on the
 * same object, slides every spell over every window of the board, and reports each exact match. It
 * then keeps the grid and clears the drawn boxes. The middle mouse button logs the spell shapes,
 * and the right button runs recognition.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class Pattern : MonoBehaviour
{
    public bool[][] pattern;
    /// <summary>
    /// Indexed by spell, then first cell index, then second; spell s stands for
    /// (ClientComandEnum)s.
    /// </summary>
    public bool[][][] spellList;
    private System.Random randomizer;
    /// <summary>
    /// PatternInput copies this value from the main camera's Pattern, so both boards have the same
    /// dimensions.
    /// </summary>
    public int size = 25;
    public int spellSize = 5;
    public int spellComplexity = 5;
    public int spellCount = Enum.GetNames(typeof(ClientComandEnum)).Length;

    /// <summary>
    /// The generator must exist before the spell list is built, because every shape generator draws
    /// from it.
    /// </summary>
    void Start()
    {
        randomizer = new System.Random();
        CreateLocalPatternBoard();
        CreateLocalSpellList();
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(2))
        {
            PrintSpellList();
        }

        // Recognition also clears the drawn boxes, so a right click consumes the current drawing.
        if (Input.GetMouseButtonDown(1))
        {
            PrintCurrentBoardSpells();
        }        
    }

    private void PrintCurrentBoardSpells()
    {
        List<ClientComandEnum> output = RecognizeSpells(pattern, spellList);
        Debug.Log("spell list");
        for (int i = 0; i < output.Count; i++)
        {
            Debug.Log(output[i]);
        }
    }

    private void CreateLocalPatternBoard()
    {
        pattern = new bool[size][];
        for (int i = 0; i < size; i++)
            pattern[i] = new bool[size];
    }

    /// <summary>
    /// Every spell is allocated as all-false cells before randomizing, because the generators only
    /// set cells to true inside existing rows.
    /// </summary>
    private void CreateLocalSpellList()
    {
        spellList = new bool[spellCount][][];
        for (int i = 0; i < spellCount;  i++)
        {
            spellList[i] = new bool[spellSize][];
            for(int j=0; j < spellSize; j++)
            {
                spellList[i][j] = new bool[spellSize];
            }
        }
        for (int i = 0; i < spellCount; i++)
        {
            spellList[i] = RandomizeSpellElement(spellList[i]);
        }
    }

    /// <summary>
    /// A spell wil be a 5x5 square, divided to 25 1x1 gridcells (which will hold the actual data)
    /// Each generation method will start with generating a random cell, then continously altering the postion in the relation of it's previous value 
    /// Rules:
    /// 30% chance of line element generation
    /// 30% chance of T element generation
    /// 40% chance of random gridcell sequence generation
    /// </summary>
    private bool[][] RandomizeSpellElement(bool[][] element)
    {
        if (element == null)
        {
            Debug.Log("Element is null");
        }
        float lineChance = 0.3f;
        float tChance = 0.3f;
        // The decider lies in [0,1). Below 0.3 it picks a line. Subtracting 0.3 maps [0.3,0.6)
        // onto [0,0.3) for the T test, and the remaining 40% go to the random walk. For example,
        // 0.45 becomes 0.15 and picks a T.
        float decider = (float)randomizer.NextDouble();
        if(lineChance > decider)
        {
            return GenerateLineElement(element);
        }

        decider -= lineChance;

        if (tChance > decider)
        {
            return GenerateTElement(element);
        }

        return GenerateRandomElement(element);
    }

    /// <summary>
    /// define a starting point
    /// if the randomizer will decide that the line will be vertical or horizontal
    /// the method will generate a gridcell based on it's previous value
    /// we have to keep in mind that the line has to be continous
    /// </summary>
    private bool[][] GenerateLineElement(bool[][] element)
    {
        bool isHorizontal = true;
        return GenerateLineElement(element, out isHorizontal);
    }

    /// <summary>
    /// Walks every value of one index while stepping the other by at most one toward a random
    /// target, marking both the old and the new cell so the line stays connected. With spellSize 5,
    /// start x=4 and target y=1, it marks [0][4],[0][3],[1][3],[1][2],[2][2],[2][1],[3][1],[4][1].
    /// The target is in range, so x never leaves the square.
    /// </summary>
    private bool[][] GenerateLineElement(bool[][] element, out bool isHorizontal)
    {
        if(randomizer.NextDouble() > 0.5)
        {
            isHorizontal = true;
            int x = randomizer.Next(spellSize);
            int y = randomizer.Next(spellSize);

            for (int i = 0; i < spellSize; i++)
            {
                element[i][x] = true;
                if (x > y)
                {
                    x--;
                    element[i][x] = true;
                }
                else if (x < y)
                {
                    x++;
                    element[i][x] = true;
                }
            }

            return element;
        }
        // Same walk with the roles swapped: i runs over the second index while z steps toward w.
        isHorizontal = false;
        int z = randomizer.Next(spellSize);
        int w = randomizer.Next(spellSize);

        for (int i = 0; i < spellSize; i++)
        {
            element[z][i] = true;
            if (z > w)
            {
                z--;
                element[z][i] = true;
            }
            else if (z < w)
            {
                z++;
                element[z][i] = true;
            }
        }

        return element;   
    }

    /// <summary>
    /// Draws a line, then a second arm whose direction depends on the line's orientation. The arm
    /// runs forward from index 0 when decider is 1 and backward from the last index otherwise.
    /// </summary>
    private bool[][] GenerateTElement(bool[][] element)
    {
        int decider = randomizer.Next(2);
        bool isHorizontal;

        element = GenerateLineElement(element, out isHorizontal);

        if (isHorizontal)
        {
            int x = randomizer.Next(spellSize);
            int y = randomizer.Next(spellSize);

            if (decider == 1)
            {
                for(int i = 0; i < spellSize; i++)
                {
                    // In this branch every arm cell is checked, so the arm stops at the first cell
                    // that is already set, where it meets the earlier line.
                    if (!element[i][x])
                        element[i][x] = true;
                    else break;
                    if (x > y)
                    {
                        x--;
                        if (!element[i][x])
                            element[i][x] = true;
                        else break;
                    }
                    else if (x < y)
                    {
                        x++;
                        if (!element[i][x])
                            element[i][x] = true;
                        else break;
                    }
                }
            }
            else
            {
                // This is the mirror arm: it runs from the last first index, with y stepping
                // toward x.
                for(int i = spellSize-1; i >=0 ; i--)
                {
                    if (!element[i][y])
                        element[i][y] = true;
                    else break;
                    if (y > x)
                    {
                        y--;
                        if (!element[i][y])
                            element[i][y] = true;
                        else break;
                    }
                    else if (y < x)
                    {
                        y++;
                        if (!element[i][y])
                            element[i][y] = true;
                        else break;
                    }
                }
            }
        }
        else
        {
            if (decider == 1)
            {
                int x = randomizer.Next(spellSize);
                int y = randomizer.Next(spellSize);

                // Here the first cell of each step is set unconditionally, and only the shifted
                // cell can end the walk.
                for (int i = 0; i < spellSize; i++)
                {
                    element[i][x] = true;
                    if (x > y)
                    {
                        x--;
                        if (!element[i][x])
                            element[i][x] = true;
                        else break;
                    }
                    else if (x < y)
                    {
                        x++;
                        if (!element[i][x])
                            element[i][x] = true;
                        else break;
                    }
                }
            }
            else
            {
                int x = randomizer.Next(spellSize);
                int y = randomizer.Next(spellSize);

                for (int i = spellSize-1; i >= 0; i--)
                {
                    element[i][y] = true;
                    if (x > y)
                    {
                        y++;
                        if (!element[i][y])
                            element[i][y] = true;
                        else break;
                    }
                    else if (x < y)
                    {
                        y--;
                        if (!element[i][y])
                            element[i][y] = true;
                        else break;
                    }

                }
            }
        }
        return element;
    }

    /// <summary>
    /// A random walk that marks spellComplexity distinct cells. From a random start it takes
    /// diagonal steps, with each index moving by plus or minus one, until it reaches an unmarked
    /// cell, which it then marks.
    /// </summary>
    private bool[][] GenerateRandomElement(bool[][] element)
    {
        int x = randomizer.Next(spellSize);
        int y = randomizer.Next(spellSize);

        int direction = randomizer.Next(2);
        element[x][y] = true;
        // The start plus complexity-1 further unmarked cells gives exactly 5 cells for complexity
        // 5.
        for (int i=0; i<spellComplexity-1; i++)
        {
            
            while(element[x][y])
            {
                direction = randomizer.Next(2);
                x += direction == 0 ? -1 : 1;
                direction = randomizer.Next(2);
                y += direction == 0 ? -1 : 1;                
                // A step past an edge is undone rather than reflected. For example, x=0 stepping
                // to -1 returns to 0, so that step moves only y.
                if (x < 0)
                    x++;
                else if (x >= spellSize)
                    x--;
                if (y < 0)
                    y++;
                else if (y >= spellSize)
                    y--;
            }
            element[x][y] = true;            
        }
        return element;
    }

    private void PrintSpellList()
    {
        Debug.Log("SpellList");
        for(int k=0; k < spellCount; k++)
        {
            Debug.Log("Spell #" + k);
            string row;
            for(int i=0; i < spellSize; i++) {
                row = string.Empty;
                for (int j = 0; j < spellSize; j++)
                {
                    row += ' ' + spellList[k][i][j].ToString();
                }
                Debug.Log(row);
            }
        }
    }

    /// <summary>
    /// RecognizeSpells replaces its grid argument with PatternInput's marks, so the stored pattern
    /// passed here does not change the result.
    /// </summary>
    public List<ClientComandEnum> GetSpells()
    {
        return RecognizeSpells(pattern, spellList);
    }

    /// <summary>
    /// Returns null and logs an error when this object has no PatternInput.
    /// </summary>
    public List<ClientComandEnum> RecognizeSpells(bool[][] grid, bool[][][] localSpellList)
    {
        PatternInput patternInput = gameObject.GetComponent<PatternInput>();
        if (patternInput == null)
        {
            Debug.LogError("Pattern failed to fetch PatternInput, as such the spell recognition failed. Pattern and PatterInput scripts should be attached to the main camera");
            return null;
        }
        grid = patternInput.GetMarksArray();
        List<ClientComandEnum> retVal = new List<ClientComandEnum>();
        // Every spell is tested at each top-left offset from 0 to size-spellSize inclusive; with
        // 25 and 5 that is 21x21 = 441 windows. A match needs all 25 cells of spellList[s] to be
        // equal, unmarked cells included, so any extra stroke inside the window prevents it.
        for(int s = 0; s < localSpellList.Length; s++)
        {
            for(int i=0; i <= size - spellSize; i++)
            {
                for(int j=0; j <= size - spellSize; j++)
                {
                    bool isMatch = true;
                    for (int spellX = 0; spellX < spellSize; spellX++)
                    {
                        for (int spellY = 0; spellY < spellSize; spellY++)
                        {
                            if (grid[i + spellX][j + spellY] != spellList[s][spellX][spellY])
                                isMatch = false;
                            if (!isMatch)
                                break;
                        }
                        if (!isMatch)
                            break;
                    }
                    if (isMatch)
                    {
                        // A shape found at several offsets is added once per offset.
                        retVal.Add((ClientComandEnum)s);
                    }
                }
            }
        }
        // pattern now refers to PatternInput's own markedArray, which the next GetMarksArray call
        // refills.
        pattern = grid;
        GetComponent<PatternInput>().ClearBoxes();
        return retVal;
    }
}
