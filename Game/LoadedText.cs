/*
 * Loads a text file from the Tutorial folder, splits it into pages, and tracks which page was last
 * fetched. The constructor reads the file at once. After that, GetPage returns page strings and
 * records the index that LastReadPage and ImageName report.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;

public class LoadedText {

    private string[] pages;
    private int CurrentPage;
    private List<string> ImageNames = new List<string>();

    public string FileName;
    public bool Loaded;


    public LoadedText(string fileName) {
        FileName = fileName;
        LoadText();
    }

    public int LastReadPage {
        get { return CurrentPage; }
    }

    public string ImageName {
        get {
            // Images pair with pages by position only, so a page past the last IMAGE line gets an
            // empty name.
            if (CurrentPage >= ImageNames.Count) {
                return "";
            }
            return ImageNames[CurrentPage];
        }
    }

    /// <summary>
    /// Each line is trimmed. A NEWPAGE line closes the current page even if it is empty, an IMAGE:
    /// line goes to ImageNames in file order, and any other line joins the page after " # ".
    /// Example: Hello, World, NEWPAGE, IMAGE:a.png, Bye gives the pages "Hello # World" and "Bye",
    /// with a.png as the image of page 0.
    /// </summary>
    public void LoadText() {
        var listOfPages = new List<string>();
        var reader = new StreamReader(File.Open("./Tutorial/" + FileName, FileMode.Open));

        string loadedPageString = "";


        while (!reader.EndOfStream) {
            var line = reader.ReadLine();
            line = line.Trim();
            if (line == "NEWPAGE") {
                listOfPages.Add(loadedPageString);
                loadedPageString = "";
                continue;
            }
            if (line.StartsWith("IMAGE:")) {
                ImageNames.Add(line.Replace("IMAGE:", ""));
                continue;
            }
            if (loadedPageString != "") {
                loadedPageString += " # ";
            }
            loadedPageString += line;
        }
        if (loadedPageString != "") {
            listOfPages.Add(loadedPageString);
        }


        reader.Close();

        pages = new string[listOfPages.Count];
        int i = 0;
        foreach (string page in listOfPages) {
            pages[i] = page;
            i += 1;
        }

        Loaded = true;
        
    }

    public int NumberOfPages {
        get {
            if (pages == null) {
                return 0;
            }
            return pages.Length;
        }
    }

    public string GetPage(int pageIndex) {
        if (pageIndex >= NumberOfPages) {
            return "Error: no text data";
        }
        CurrentPage = pageIndex;
        return pages[pageIndex];
    }

    

}
