/*
 * Serializable shape of one changelog entry: title, version, date and image strings, plus a list
 * of text items that each carry a titled, coloured category.
 */
using Forge;

[System.Serializable]
public class ChangeLogVersion
{
    public string 
        title,
        version,
        date,
        image;

    public Element[] elements;

    [System.Serializable]
    public class Element
    {
        public string text;
        public Category category;
    }

    [System.Serializable]
    public class Category
    {
        public string
            title,
            color;
    }
}
