/*
 * Builds three category trees of placeable templates from definition folders, loading each
 * folder's templates once and caching them by path. Initialize sets the thread culture, creates
 * the cache, then builds the build tree, the decorate tree and a play-mode decorate tree; the last
 * two share one cached load of the decorate path. Each template's slash-separated Category becomes
 * a chain of nodes under a translated "All" root, and the template joins the root and every node
 * on that chain. Initialized is raised before IsInitialized turns true, so handlers still read
 * false.
 */
using Model.UI;
using System;
using System.Collections.Generic;
using System.Linq;

public static class PlaceableTreeBuilder {
    public static event EventHandler<EventArgs> Initialized;
    public static TreeItem<List<Model.Domain.PlaceableTemplate>> BuildRoot;
    public static TreeItem<List<Model.Domain.PlaceableTemplate>> DecorateRoot;
    public static TreeItem<List<Model.Domain.PlaceableTemplate>> PlayModeDecorateRoot;
    private const string BuildDefinitionsPath = "[CustomDir]/art definitions/build/";
    private const string DecorateDefinitionsPath = "[CustomDir]/art definitions/decorate/";
    /// <summary>
    /// Keyed by definitions path. It is only created in Initialize, so LoadTemplates needs
    /// Initialize to have run first or the ContainsKey call fails on null.
    /// </summary>
    private static Dictionary<string, List<Model.Domain.PlaceableTemplate>> templateCache;
    private static bool isInitialized;

    public static bool IsInitialized {
        get {
            return isInitialized;
        }
        internal set {
            isInitialized = value;
        }
    }

    public static void Initialize() {
        // A new cache on each call means a second Initialize reloads every folder instead of
        // reusing earlier lists.
        templateCache = new Dictionary<string, List<Model.Domain.PlaceableTemplate>>();
        object sender = new object();
        // Set on the calling thread before loading, so culture-sensitive parsing, formatting and
        // the string ordering used below follow en-GB from here on.
        System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo("en-GB");
        System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
        System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
        BuildRoot = BuildTree(BuildDefinitionsPath, false);
        DecorateRoot = BuildTree(DecorateDefinitionsPath, false);
        // Served from the cache filled by the previous line, then filtered by PlayModeAsset inside
        // BuildTree.
        PlayModeDecorateRoot = BuildTree(DecorateDefinitionsPath, true);
        Initialized?.Invoke(sender, new EventArgs());
        IsInitialized = true;
    }

    private static TreeItem<List<Model.Domain.PlaceableTemplate>> BuildTree(string definitionsPath, bool playModeOnly = false) {
        DebugLogger.LogInfoFormattedBlock($"Building tree: {definitionsPath}.");
        TreeItem<List<Model.Domain.PlaceableTemplate>> root = new TreeItem<List<Model.Domain.PlaceableTemplate>>();
        root.Text = LanguageCatalog.Translate("c All");
        root.Children = new List<TreeItem<List<Model.Domain.PlaceableTemplate>>>();
        root.Value = new List<Model.Domain.PlaceableTemplate>();
        foreach (Model.Domain.PlaceableTemplate current in LoadTemplates(definitionsPath)) {
            if (!playModeOnly || current.PlayModeAsset) {
                // "Walls/Stone" gives ["Walls", "Stone"], so the template lands in root, Walls and
                // Walls/Stone. An empty Category gives [""], which makes a child with empty Text.
                string[] categories = current.Category.Split(new char[] {
                    '/'
                });
                root.Value.Add(current);
                TreeItem<List<Model.Domain.PlaceableTemplate>> currentNode = root;
                for (int i = 0; i < categories.Length; i++) {
                    string category = categories[i];
                    // Siblings are matched by exact Text, so "Walls" and "walls" become separate
                    // nodes.
                    if (!currentNode.Children.Any((TreeItem<List<Model.Domain.PlaceableTemplate>> node) => node.Text == category)) {
                        TreeItem<List<Model.Domain.PlaceableTemplate>> newNode = new TreeItem<List<Model.Domain.PlaceableTemplate>>();
                        newNode.Text = category;
                        newNode.Children = new List<TreeItem<List<Model.Domain.PlaceableTemplate>>>();
                        newNode.Value = new List<Model.Domain.PlaceableTemplate>();
                        currentNode.Children.Add(newNode);
                        // Re-sorting after each insert keeps siblings ordered by Text, while newNode
                        // still refers to the new node.
                        currentNode.Children = (from node in currentNode.Children
                                                orderby node.Text
                                                select node).ToList<TreeItem<List<Model.Domain.PlaceableTemplate>>>();
                        currentNode = newNode;
                    } else {
                        currentNode = currentNode.Children.FirstOrDefault((TreeItem<List<Model.Domain.PlaceableTemplate>> node) => node.Text == category);
                    }
                    // Runs at every level, so each node's Value holds its own templates plus all
                    // of its descendants'.
                    currentNode.Value.Add(current);
                }
            }
        }
        DebugLogger.LogInfoFormattedBlock($"Great success. Root has {root.Children.Count} children.");
        return root;
    }

    private static List<Model.Domain.PlaceableTemplate> LoadTemplates(string definitionsPath) {
        List<Model.Domain.PlaceableTemplate> list;
        // A hit returns the same list instance, which BuildTree only reads.
        if (templateCache.ContainsKey(definitionsPath)) {
            list = templateCache[definitionsPath];
        } else {
            list = new List<Model.Domain.PlaceableTemplate>();
            // If the custom folder load throws, the error is logged and the empty list is kept, so
            // resources below still load.
            try {
                list = AppBootstrap.TemplateLoader.LoadTemplatesFromCustomDirectory(definitionsPath);
            } catch (Exception ex) {
                DebugLogger.LogErrorFormattedBlock("There was an error loading placeables from the Custom folder:");
                DebugLogger.LogExceptionReport(ex);
            }
            list.AddRange(AppBootstrap.TemplateLoader.LoadTemplatesFromCustomResources(definitionsPath));
            // Sorted by Category and SortingName joined into one string, e.g. "Walls" + "Brick"
            // compares as "WallsBrick"; this sets the order inside each node's Value.
            list = (from template in list
                    orderby template.Category + template.SortingName
                    select template).ToList<Model.Domain.PlaceableTemplate>();
            templateCache[definitionsPath] = list;
        }
        return list;
    }
}
