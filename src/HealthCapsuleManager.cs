using UnityEngine;

/// <summary>
/// Tracks collected capsules per area as text; collecting every capsule in an area raises max
/// health once.
/// </summary>
public class HealthCapsuleManager : MonoBehaviour
{
    public GameControl gameControl;
    public int incrementMaxHealthAmmount = 1;
    public string worldCapsuleData = "";
    /// <summary>
    /// Each entry reads "area, collectedCount, n, n, ..." with the numbers kept ascending; entries
    /// are joined by ';'.
    /// </summary>
    public string[] areaData = new string[0];

    public void setWorldCapsuleData(string data)
    {
        worldCapsuleData = data;
    }

    public void setCapsuleData(string data)
    {
        // An empty string gives one empty entry, not an empty array.
        areaData = data.Split(';');
    }

    /// <summary>
    /// Joins entries back with ';'. An empty first entry adds no separator, so it drops out of the
    /// result.
    /// </summary>
    public string getCapsuleData()
    {
        string csvData = "";
        foreach (string area in areaData)
        {
            if (string.Compare(csvData, "") != 0)
            {
                csvData += ";";
            }
            csvData += area;
        }
        return csvData;
    }

    /// <summary>
    /// Adds a capsule number to its area. Duplicates are ignored; a new area starts at count 1.
    /// </summary>
    public void addCapsule(string capsuleAreaName, int capsuleNumber)
    {
        int areaCounter = 0;
        string[] areaArray = null;
        
        foreach (string area in areaData)
        {
            if (string.Compare(getAreaName(area), capsuleAreaName) == 0)
            {
                areaArray = area.Split(',');
                break;
            }
            areaCounter++;
        }

        if (areaArray != null)
        {
            string[] worldAreaString = getWorldStringsForArea(capsuleAreaName);
            // Index 1 holds the collected count on the player side and the total on the world
            // side, so equal means the area is already complete.
            if (string.Compare(areaArray[1], worldAreaString[1]) == 0) //if all numbers are already collected for the area
            {
                return;
            }

            //boolean for whether the area still lacks the capsule number
            bool doesAreaLackCapsuleNumber = false;
            if (areaArray.Length < 3) //if not capsule numbers exist yet
            {
                doesAreaLackCapsuleNumber = true;
            }
            else //if the area does have capsule numbers
            {
                doesAreaLackCapsuleNumber = true;
                for (int i = 2; i < areaArray.Length; i++) //for all capsule numbers, check to see if the desired capsule number already exists
                {
                    int currentCapsuleNumber = int.Parse(areaArray[i]);
                    // Numbers are stored ascending, so the search can stop at the first larger
                    // one.
                    if (currentCapsuleNumber > capsuleNumber) {break;}
                    if (currentCapsuleNumber == capsuleNumber)
                    {
                        doesAreaLackCapsuleNumber = false;
                        break;
                    }
                }
            }

            if (doesAreaLackCapsuleNumber) //if the area does not already have the capsule number
            {
                #region Update areaData
                bool setIsFull = false;
                bool hasNumberBeenAdded = false;
                string areaString = "";
                int i2 = 0;
                foreach (string s in areaArray)
                {
                    if (i2 != 0)
                    {
                        // Rebuilt entries use ", " between fields, so parsing must accept the
                        // leading space that int.Parse skips.
                        areaString += ", ";
                    }
                    // Keeps ascending order: with "A, 1, 2, 5" and capsule 3, the result is "A, 2,
                    // 2, 3, 5".
                    if (i2 > 1 && !hasNumberBeenAdded && int.Parse(s) > capsuleNumber) //add the new capsule number right before any higher capsule numbers are added
                    {
                        areaString += capsuleNumber + ", ";
                        hasNumberBeenAdded = true;
                    }
                    if (i2 == 1) //if this is the cap number
                    {
                        int newCap = int.Parse(s) + 1;
                        areaString += newCap;
                        // Completion is checked on the new count, so max health rises exactly when
                        // the count reaches the world total.
                        if (newCap == int.Parse(worldAreaString[1]))
                        {
                            setIsFull = true;
                        }
                    }
                    else if (i2 == 0) //if this is the area name
                    {
                        areaString += s;
                    }
                    else
                    {
                        areaString += int.Parse(s);
                    }

                    i2++;
                }
                if (!hasNumberBeenAdded) //if the new capsule number has not been added
                {
                    areaString += ", " + capsuleNumber; //add the new capsule number to the end of the area string
                }
                areaData[areaCounter] = areaString;
                #endregion

                if (setIsFull)
                {
                    // Health rises by the same amount, so the player gains the new capacity rather
                    // than an empty slot.
                    gameControl.maxHealth += incrementMaxHealthAmmount;
                    gameControl.health += incrementMaxHealthAmmount;
                }
            }
        }
        else
        {
            // A new area's entry begins with count 1 and the one capsule; it is complete at once
            // when the world holds a single capsule there.
            string areaStringToAdd = capsuleAreaName + ", 1, " + capsuleNumber;
            string[] worldAreaString = getWorldStringsForArea(capsuleAreaName);
            if (worldAreaString != null && int.Parse(worldAreaString[1]) == 1)
            {
                gameControl.maxHealth += incrementMaxHealthAmmount;
                gameControl.health += incrementMaxHealthAmmount;
            }

            string[] newAreaData = new string[areaData.Length + 1];
            int counter = 0;
            foreach (string s in areaData)
            {
                newAreaData[counter] = areaData[counter];
                counter++;
            }
            newAreaData[counter] = areaStringToAdd;

            areaData = newAreaData;
        }
    }

    private string getAreaName(string areaString)
    {
        return areaString.Split(',')[0];
    }

    private string[] getWorldStringsForArea(string areaName)
    {
        string[] worldAreaStrings = worldCapsuleData.Split(';');
        foreach (string s in worldAreaStrings)
        {
            if (string.Compare(getAreaName(s), areaName) == 0)
            {
                return s.Split(',');
            }
        }
        // An area missing from the world data yields null here.
        return null;
    }
}
