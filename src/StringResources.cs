/// <summary>
/// Provides access to the application's localized resources.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class StringResources {
    /// <summary>
    /// Cached resource manager.
    /// </summary>
    private static global::System.Resources.ResourceManager resourceMan;
    /// <summary>
    /// Culture used for resource lookups.
    /// </summary>
    private static global::System.Globalization.CultureInfo resourceCulture;

    /// <summary>
    /// Initializes a new instance of the <see cref="StringResources"/> class.
    /// </summary>
    internal StringResources() {
    }

    /// <summary>
    /// Returns the cached ResourceManager instance used by this class.
    /// </summary>
    internal static global::System.Resources.ResourceManager GetResourceManager() {
        // The manager is created lazily on the first call to any accessor and then reused. Every
        // text, image and icon accessor below shares this one ResourceManager and the resource
        // sets it has already loaded, so none of them builds its own.
        if ((resourceMan == null)) {
            // The base name comes from StringTable.Lookup, and the assembly is the one that
            // defines StringResources. Lookups therefore search that assembly's manifest and its
            // satellite assemblies. The constructor does not check that the base name exists; a
            // wrong name shows up only later, as MissingManifestResourceException from GetString
            // or GetObject.
            global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(StringTable.Lookup(1231872325), typeof(StringResources).Assembly);
            // The manager is built in a local and stored here only after the constructor returns.
            // If construction throws, the field stays null and the next accessor call tries again
            // rather than finding a half-built manager.
            resourceMan = temp;
        }
        // Later calls return this same instance. The base name requested on the first call
        // therefore stays fixed for the rest of the process, and later calls do not consult
        // StringTable.Lookup for it again.
        return resourceMan;
    }

    /// <summary>
    /// Overrides the current thread's CurrentUICulture property for all resource lookups using this strongly typed resource class.
    /// </summary>
    internal static global::System.Globalization.CultureInfo GetCulture() {
        // Returns null until SetCulture stores a value. While the field is null, ResourceManager
        // falls back to the calling thread's CurrentUICulture on each lookup.
        return resourceCulture;
    }
    
    /// <summary>
    /// Every accessor reads this static field, so the culture set here applies to all threads and
    /// all callers at once rather than to the calling thread alone.
    /// </summary>
    internal static void SetCulture(global::System.Globalization.CultureInfo value) {
        // Nothing is reloaded here: the new value is read only by accessor calls made after this
        // assignment. Passing null returns lookups to the thread's CurrentUICulture. Passing
        // CultureInfo.InvariantCulture makes them use only the neutral resources in the main
        // assembly.
        resourceCulture = value;
    }
    
    /// <summary>
    /// The receiver is evaluated first. GetResourceManager creates the manager if needed, then
    /// StringTable.Lookup supplies the resource name, and resourceCulture is read at that moment.
    /// GetString returns null when no resource with that name exists in the requested culture, in
    /// any of its parent cultures or in the neutral resources.
    /// </summary>
    internal static string LocalizedText001() {
        // If the named entry exists but holds something other than a string, GetString throws
        // InvalidOperationException. If no resource set at all can be found for the base name, it
        // throws MissingManifestResourceException instead of returning null.
        return GetResourceManager().GetString(StringTable.Lookup(1231872328), resourceCulture);
    }
    
    /// <summary>
    /// Fallback example: with resourceCulture set to fr-CA, the manager searches the fr-CA
    /// resources, then fr, then the neutral resources in the main assembly, and returns the first
    /// match it finds.
    /// </summary>
    internal static string LocalizedText002() {
        // Fallback works per entry, not per culture. If the fr resources hold most names but not
        // this one, this call alone falls back to the neutral text while other accessors still
        // return French.
        return GetResourceManager().GetString(StringTable.Lookup(1231872419), resourceCulture);
    }
    
    /// <summary>
    /// StringTable.Lookup runs again on every call, so the resource name is obtained anew each
    /// time. This class caches only the manager; the loaded resource sets are kept inside
    /// ResourceManager.
    /// </summary>
    internal static string LocalizedText003() {
        return GetResourceManager().GetString(StringTable.Lookup(1231872410), resourceCulture);
    }
    
    /// <summary>
    /// An accessor is tied to its resource only by the integer it passes to StringTable.Lookup, not
    /// by its method name. Renaming the method changes nothing about the lookup. Changing the
    /// integer changes which name is requested, and so which entry the method reads, according to
    /// what StringTable.Lookup returns for the new value.
    /// </summary>
    internal static string LocalizedText004() {
        return GetResourceManager().GetString(StringTable.Lookup(1231872501), resourceCulture);
    }
    
    /// <summary>
    /// Name matching is case sensitive, because ResourceManager.IgnoreCase is false unless some
    /// caller sets it on the shared instance. Setting it through GetResourceManager would affect
    /// every accessor in the class.
    /// </summary>
    internal static string LocalizedText005() {
        return GetResourceManager().GetString(StringTable.Lookup(1231872492), resourceCulture);
    }
    
    /// <summary>
    /// The text comes back exactly as stored. This accessor does no formatting, so any composite
    /// format items in the resource reach the caller unchanged and must be filled with
    /// string.Format by whoever uses them.
    /// </summary>
    internal static string LocalizedText006() {
        return GetResourceManager().GetString(StringTable.Lookup(1231872474), resourceCulture);
    }
    
    /// <summary>
    /// The culture is read on each call, not captured when the manager is created. A SetCulture
    /// call between two calls to this accessor can therefore produce two different translations of
    /// the same entry.
    /// </summary>
    internal static string LocalizedText007() {
        return GetResourceManager().GetString(StringTable.Lookup(1231872456), resourceCulture);
    }
    
    /// <summary>
    /// A null result goes straight to the caller; no default text is substituted here. Code that
    /// uses this value must allow for null when the entry is missing from every culture in the
    /// fallback chain.
    /// </summary>
    internal static string LocalizedText008() {
        return GetResourceManager().GetString(StringTable.Lookup(1231872550), resourceCulture);
    }
    
    /// <summary>
    /// An entry that exists but holds empty text comes back as an empty string. That differs from
    /// the null returned for an entry that is absent everywhere, so callers can tell the two cases
    /// apart.
    /// </summary>
    internal static string LocalizedText009() {
        return GetResourceManager().GetString(StringTable.Lookup(1231872532), resourceCulture);
    }
    
    internal static string LocalizedText010() {
        return GetResourceManager().GetString(StringTable.Lookup(1231872523), resourceCulture);
    }
    
    /// <summary>
    /// The method is internal, so only code in the same assembly, or in assemblies granted access
    /// with InternalsVisibleTo, can reach it. It is static and needs no StringResources instance.
    /// </summary>
    internal static string LocalizedText011() {
        return GetResourceManager().GetString(StringTable.Lookup(1231872622), resourceCulture);
    }
    
    internal static string LocalizedText012() {
        return GetResourceManager().GetString(StringTable.Lookup(1231872581), resourceCulture);
    }
    
    /// <summary>
    /// Image accessors use GetObject instead of GetString, with the same name and culture fallback.
    /// GetObject returns null rather than throwing when the name is absent from every culture
    /// searched.
    /// </summary>
    internal static System.Drawing.Bitmap LocalizedImage01() {
        // GetObject returns the stored resource typed as object, so the accessor must cast it
        // before returning.
        object obj = GetResourceManager().GetObject(StringTable.Lookup(1231872696), resourceCulture);
        // The cast throws InvalidCastException when the stored object is not a Bitmap. A null from
        // GetObject passes through the cast and is returned as null.
        return ((System.Drawing.Bitmap)(obj));
    }
    
    /// <summary>
    /// Images can vary by culture too. A satellite assembly may hold its own picture under the same
    /// name, and the neutral picture is used when it does not.
    /// </summary>
    internal static System.Drawing.Bitmap LocalizedImage02() {
        object obj = GetResourceManager().GetObject(StringTable.Lookup(1231872668), resourceCulture);
        // Each of the ten image accessors in the class uses this same fetch-then-cast pattern;
        // only the integer passed to StringTable.Lookup differs between them.
        return ((System.Drawing.Bitmap)(obj));
    }
    
    internal static System.Drawing.Bitmap LocalizedImage03() {
        // With resourceCulture left null, the image chosen here follows the calling thread's
        // CurrentUICulture. Two threads with different UI cultures can therefore get different
        // images from the same call.
        object obj = GetResourceManager().GetObject(StringTable.Lookup(1231872753), resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }
    
    internal static System.Drawing.Bitmap LocalizedImage04() {
        object obj = GetResourceManager().GetObject(StringTable.Lookup(1231872726), resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }
    
    /// <summary>
    /// A missing satellite assembly does not raise an exception here. The manager quietly falls
    /// back to the neutral resources and throws MissingManifestResourceException only if no neutral
    /// set can be found either.
    /// </summary>
    internal static System.Drawing.Bitmap LocalizedImage05() {
        object obj = GetResourceManager().GetObject(StringTable.Lookup(1231872705), resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }
    
    internal static System.Drawing.Bitmap LocalizedImage06() {
        object obj = GetResourceManager().GetObject(StringTable.Lookup(1231872800), resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }
    
    internal static System.Drawing.Bitmap LocalizedImage07() {
        object obj = GetResourceManager().GetObject(StringTable.Lookup(1231872768), resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }
    
    /// <summary>
    /// This is the last image accessor before the next run of text accessors. The order in which
    /// text, image and icon accessors appear carries no meaning, since they all share one manager
    /// and one culture field.
    /// </summary>
    internal static System.Drawing.Bitmap LocalizedImage08() {
        object obj = GetResourceManager().GetObject(StringTable.Lookup(1231872864), resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }
    
    /// <summary>
    /// The first call for a given culture loads that culture's resource set, and later calls reuse
    /// it from the manager's cache. Only the first call per culture pays the loading cost,
    /// whichever accessor makes it.
    /// </summary>
    internal static string LocalizedText013() {
        return GetResourceManager().GetString(StringTable.Lookup(1231872838), resourceCulture);
    }
    
    internal static string LocalizedText014() {
        return GetResourceManager().GetString(StringTable.Lookup(1231872951), resourceCulture);
    }
    
    internal static string LocalizedText015() {
        return GetResourceManager().GetString(StringTable.Lookup(1231872932), resourceCulture);
    }
    
    /// <summary>
    /// When resourceCulture names a neutral culture such as de, the search covers only de and then
    /// the neutral resources. No region-specific de-DE entries are consulted.
    /// </summary>
    internal static string LocalizedText016() {
        return GetResourceManager().GetString(StringTable.Lookup(1231872917), resourceCulture);
    }
    
    internal static string LocalizedText017() {
        return GetResourceManager().GetString(StringTable.Lookup(1231872898), resourceCulture);
    }
    
    internal static string LocalizedText018() {
        return GetResourceManager().GetString(StringTable.Lookup(1231873021), resourceCulture);
    }
    
    internal static string LocalizedText019() {
        return GetResourceManager().GetString(StringTable.Lookup(1231872980), resourceCulture);
    }
    
    internal static string LocalizedText020() {
        return GetResourceManager().GetString(StringTable.Lookup(1231872975), resourceCulture);
    }
    
    /// <summary>
    /// The argument to StringTable.Lookup is a literal, so this accessor always requests the same
    /// name unless StringTable itself returns something different for this integer.
    /// </summary>
    internal static string LocalizedText021() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871014), resourceCulture);
    }
    
    internal static string LocalizedText022() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870995), resourceCulture);
    }
    
    internal static string LocalizedText023() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870988), resourceCulture);
    }
    
    internal static string LocalizedText024() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871097), resourceCulture);
    }
    
    internal static string LocalizedText025() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871058), resourceCulture);
    }
    
    /// <summary>
    /// Callers that use GetResourceManager directly must pass a culture themselves. resourceCulture
    /// is applied only inside these accessors, not stored on the manager.
    /// </summary>
    internal static string LocalizedText026() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871045), resourceCulture);
    }
    
    internal static string LocalizedText027() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871156), resourceCulture);
    }
    
    internal static string LocalizedText028() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871143), resourceCulture);
    }
    
    internal static string LocalizedText029() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871126), resourceCulture);
    }
    
    internal static string LocalizedText030() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871108), resourceCulture);
    }
    
    /// <summary>
    /// When SetCulture has not been called, each caller's own thread UI culture decides the
    /// language. Changing CurrentUICulture on one thread leaves the results on other threads
    /// unchanged.
    /// </summary>
    internal static string LocalizedText031() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871218), resourceCulture);
    }
    
    internal static string LocalizedText032() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871200), resourceCulture);
    }
    
    internal static string LocalizedText033() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871198), resourceCulture);
    }
    
    internal static string LocalizedText034() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871180), resourceCulture);
    }
    
    internal static string LocalizedText035() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871290), resourceCulture);
    }
    
    internal static string LocalizedText036() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871272), resourceCulture);
    }
    
    /// <summary>
    /// No exception handling is done here. InvalidOperationException and
    /// MissingManifestResourceException from GetString reach the caller unchanged, as do any
    /// exceptions from StringTable.Lookup or GetResourceManager.
    /// </summary>
    internal static string LocalizedText037() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871238), resourceCulture);
    }
    
    internal static string LocalizedText038() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871349), resourceCulture);
    }
    
    internal static string LocalizedText039() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871328), resourceCulture);
    }
    
    internal static string LocalizedText040() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871327), resourceCulture);
    }
    
    internal static string LocalizedText041() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871306), resourceCulture);
    }
    
    internal static string LocalizedText042() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871403), resourceCulture);
    }
    
    internal static string LocalizedText043() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871368), resourceCulture);
    }
    
    internal static string LocalizedText044() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871465), resourceCulture);
    }
    
    /// <summary>
    /// Example: after SetCulture(new CultureInfo("es-MX")), this call tries es-MX, then es, then
    /// the neutral resources. After SetCulture(null) it repeats the same walk starting from the
    /// thread's CurrentUICulture.
    /// </summary>
    internal static string LocalizedText045() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871542), resourceCulture);
    }
    
    internal static string LocalizedText046() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871530), resourceCulture);
    }
    
    internal static string LocalizedText047() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871502), resourceCulture);
    }
    
    internal static string LocalizedText048() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871586), resourceCulture);
    }
    
    internal static string LocalizedText049() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871558), resourceCulture);
    }
    
    internal static string LocalizedText050() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871675), resourceCulture);
    }
    
    internal static string LocalizedText051() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871644), resourceCulture);
    }
    
    internal static string LocalizedText052() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871729), resourceCulture);
    }
    
    internal static string LocalizedText053() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871698), resourceCulture);
    }
    
    internal static string LocalizedText054() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871797), resourceCulture);
    }
    
    /// <summary>
    /// The result reflects resourceCulture at the instant the field is read inside this method. A
    /// SetCulture call that happens on another thread while this call is running may or may not be
    /// seen by it.
    /// </summary>
    internal static string LocalizedText055() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871764), resourceCulture);
    }
    
    internal static string LocalizedText056() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871863), resourceCulture);
    }
    
    internal static string LocalizedText057() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871830), resourceCulture);
    }
    
    internal static string LocalizedText058() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871822), resourceCulture);
    }
    
    internal static string LocalizedText059() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871910), resourceCulture);
    }
    
    internal static string LocalizedText060() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871902), resourceCulture);
    }
    
    /// <summary>
    /// Like the other text accessors, this method keeps no cache of its own. Calling it repeatedly
    /// is cheap once the resource set is loaded, but each call still runs StringTable.Lookup and a
    /// dictionary search inside the manager.
    /// </summary>
    internal static string LocalizedText061() {
        return GetResourceManager().GetString(StringTable.Lookup(1231832777), resourceCulture);
    }
    
    internal static string LocalizedText062() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871990), resourceCulture);
    }
    
    internal static string LocalizedText063() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871977), resourceCulture);
    }
    
    internal static string LocalizedText064() {
        return GetResourceManager().GetString(StringTable.Lookup(1231871944), resourceCulture);
    }
    
    internal static string LocalizedText065() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869995), resourceCulture);
    }
    
    internal static string LocalizedText066() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869953), resourceCulture);
    }
    
    internal static string LocalizedText067() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870055), resourceCulture);
    }
    
    internal static string LocalizedText068() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870045), resourceCulture);
    }
    
    internal static string LocalizedText069() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870131), resourceCulture);
    }
    
    internal static string LocalizedText070() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870123), resourceCulture);
    }
    
    /// <summary>
    /// Text accessors do not share state with one another beyond the manager and the culture field,
    /// so calling them in any order gives the same results.
    /// </summary>
    internal static string LocalizedText071() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870083), resourceCulture);
    }
    
    internal static string LocalizedText072() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870203), resourceCulture);
    }
    
    internal static string LocalizedText073() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870163), resourceCulture);
    }
    
    internal static string LocalizedText074() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870156), resourceCulture);
    }
    
    internal static string LocalizedText075() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870265), resourceCulture);
    }
    
    internal static string LocalizedText076() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870226), resourceCulture);
    }
    
    internal static string LocalizedText077() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870223), resourceCulture);
    }
    
    internal static string LocalizedText078() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870318), resourceCulture);
    }
    
    internal static string LocalizedText079() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870273), resourceCulture);
    }
    
    /// <summary>
    /// If the manager's first creation failed, calling this accessor triggers another attempt at
    /// creating it, because GetResourceManager sees the field still null.
    /// </summary>
    internal static string LocalizedText080() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870368), resourceCulture);
    }
    
    internal static string LocalizedText081() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870339), resourceCulture);
    }
    
    internal static string LocalizedText082() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870458), resourceCulture);
    }
    
    internal static string LocalizedText083() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870421), resourceCulture);
    }
    
    internal static string LocalizedText084() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870412), resourceCulture);
    }
    
    internal static string LocalizedText085() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870503), resourceCulture);
    }
    
    internal static string LocalizedText086() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870480), resourceCulture);
    }
    
    internal static string LocalizedText087() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870477), resourceCulture);
    }
    
    internal static string LocalizedText088() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870566), resourceCulture);
    }
    
    /// <summary>
    /// Icon accessors follow the image pattern, with System.Drawing.Icon as the target type. The
    /// four icon accessors here differ only in the integer passed to StringTable.Lookup.
    /// </summary>
    internal static System.Drawing.Icon LocalizedIcon01() {
        // The stored object is fetched under the same culture rules as text, so a satellite
        // assembly can supply a culture-specific icon under this name.
        object obj = GetResourceManager().GetObject(StringTable.Lookup(1231870547), resourceCulture);
        // No conversion between image types takes place. The cast succeeds only if the stored
        // object is already an Icon; an entry stored as a Bitmap fails here with
        // InvalidCastException.
        return ((System.Drawing.Icon)(obj));
    }
    
    internal static System.Drawing.Icon LocalizedIcon02() {
        object obj = GetResourceManager().GetObject(StringTable.Lookup(1231870529), resourceCulture);
        // A name missing from every culture in the chain gives null, which the cast passes through
        // unchanged, so callers must check for null before using the icon.
        return ((System.Drawing.Icon)(obj));
    }
    
    internal static System.Drawing.Icon LocalizedIcon03() {
        object obj = GetResourceManager().GetObject(StringTable.Lookup(1231870652), resourceCulture);
        return ((System.Drawing.Icon)(obj));
    }
    
    internal static System.Drawing.Icon LocalizedIcon04() {
        object obj = GetResourceManager().GetObject(StringTable.Lookup(1231870637), resourceCulture);
        return ((System.Drawing.Icon)(obj));
    }
    
    /// <summary>
    /// Text accessors resume here after the icon group. They need nothing set up beforehand,
    /// because GetResourceManager creates the manager on demand and a null culture is a valid
    /// setting.
    /// </summary>
    internal static string LocalizedText089() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870595), resourceCulture);
    }
    
    internal static string LocalizedText090() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870706), resourceCulture);
    }
    
    internal static string LocalizedText091() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870693), resourceCulture);
    }
    
    internal static string LocalizedText092() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870676), resourceCulture);
    }
    
    internal static string LocalizedText093() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870663), resourceCulture);
    }
    
    internal static string LocalizedText094() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870781), resourceCulture);
    }
    
    internal static string LocalizedText095() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870739), resourceCulture);
    }
    
    internal static string LocalizedText096() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870729), resourceCulture);
    }
    
    internal static string LocalizedText097() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870831), resourceCulture);
    }
    
    internal static string LocalizedText098() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870786), resourceCulture);
    }
    
    internal static string LocalizedText099() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870905), resourceCulture);
    }
    
    internal static string LocalizedText100() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870876), resourceCulture);
    }
    
    internal static string LocalizedText101() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870963), resourceCulture);
    }
    
    internal static string LocalizedText102() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870952), resourceCulture);
    }
    
    internal static string LocalizedText103() {
        return GetResourceManager().GetString(StringTable.Lookup(1231870913), resourceCulture);
    }
    
    /// <summary>
    /// Results for the same culture can differ only if StringTable.Lookup returns a different name
    /// or the resources themselves change. Nothing in this class alters the text between calls.
    /// </summary>
    internal static string LocalizedText104() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868966), resourceCulture);
    }
    
    internal static string LocalizedText105() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868959), resourceCulture);
    }
    
    internal static string LocalizedText106() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869054), resourceCulture);
    }
    
    internal static string LocalizedText107() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869009), resourceCulture);
    }
    
    internal static string LocalizedText108() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869104), resourceCulture);
    }
    
    internal static string LocalizedText109() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869075), resourceCulture);
    }
    
    internal static string LocalizedText110() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869065), resourceCulture);
    }
    
    internal static string LocalizedText111() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869160), resourceCulture);
    }
    
    internal static string LocalizedText112() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869131), resourceCulture);
    }
    
    internal static string LocalizedText113() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869226), resourceCulture);
    }
    
    internal static string LocalizedText114() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869197), resourceCulture);
    }
    
    internal static string LocalizedText115() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869283), resourceCulture);
    }
    
    internal static string LocalizedText116() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869273), resourceCulture);
    }
    
    internal static string LocalizedText117() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869375), resourceCulture);
    }
    
    internal static string LocalizedText118() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869354), resourceCulture);
    }
    
    /// <summary>
    /// The method returns string, so all type checking is done by GetString itself. That is why a
    /// non-string entry fails with InvalidOperationException rather than with a cast error at this
    /// point.
    /// </summary>
    internal static string LocalizedText119() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869337), resourceCulture);
    }
    
    internal static string LocalizedText120() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869428), resourceCulture);
    }
    
    internal static string LocalizedText121() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869411), resourceCulture);
    }
    
    internal static string LocalizedText122() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869407), resourceCulture);
    }
    
    internal static string LocalizedText123() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869387), resourceCulture);
    }
    
    internal static string LocalizedText124() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869479), resourceCulture);
    }
    
    internal static string LocalizedText125() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869459), resourceCulture);
    }
    
    internal static string LocalizedText126() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869446), resourceCulture);
    }
    
    internal static string LocalizedText127() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869553), resourceCulture);
    }
    
    internal static string LocalizedText128() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869544), resourceCulture);
    }
    
    internal static string LocalizedText129() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869507), resourceCulture);
    }
    
    internal static string LocalizedText130() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869626), resourceCulture);
    }
    
    internal static string LocalizedText131() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869584), resourceCulture);
    }
    
    internal static string LocalizedText132() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869686), resourceCulture);
    }
    
    internal static string LocalizedText133() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869676), resourceCulture);
    }
    
    internal static string LocalizedText134() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869634), resourceCulture);
    }
    
    internal static string LocalizedText135() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869754), resourceCulture);
    }
    
    internal static string LocalizedText136() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869714), resourceCulture);
    }
    
    internal static string LocalizedText137() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869706), resourceCulture);
    }
    
    internal static string LocalizedText138() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869794), resourceCulture);
    }
    
    internal static string LocalizedText139() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869763), resourceCulture);
    }
    
    internal static string LocalizedText140() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869856), resourceCulture);
    }
    
    internal static string LocalizedText141() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869825), resourceCulture);
    }
    
    internal static string LocalizedText142() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869934), resourceCulture);
    }
    
    internal static string LocalizedText143() {
        return GetResourceManager().GetString(StringTable.Lookup(1231869899), resourceCulture);
    }
    
    /// <summary>
    /// Setting IgnoreCase to true on the shared manager would also let names that differ only in
    /// letter case match here, and that setting would affect every accessor at once.
    /// </summary>
    internal static string LocalizedText144() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867924), resourceCulture);
    }
    
    internal static string LocalizedText145() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868017), resourceCulture);
    }
    
    internal static string LocalizedText146() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867994), resourceCulture);
    }
    
    internal static string LocalizedText147() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868083), resourceCulture);
    }
    
    internal static string LocalizedText148() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868072), resourceCulture);
    }
    
    internal static string LocalizedText149() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868033), resourceCulture);
    }
    
    internal static string LocalizedText150() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868134), resourceCulture);
    }
    
    internal static string LocalizedText151() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868126), resourceCulture);
    }
    
    internal static string LocalizedText152() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868214), resourceCulture);
    }
    
    internal static string LocalizedText153() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868206), resourceCulture);
    }
    
    internal static string LocalizedText154() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868166), resourceCulture);
    }
    
    internal static string LocalizedText155() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868284), resourceCulture);
    }
    
    internal static string LocalizedText156() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868242), resourceCulture);
    }
    
    internal static string LocalizedText157() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868232), resourceCulture);
    }
    
    internal static string LocalizedText158() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868334), resourceCulture);
    }
    
    internal static string LocalizedText159() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868295), resourceCulture);
    }
    
    internal static string LocalizedText160() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868412), resourceCulture);
    }
    
    internal static string LocalizedText161() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868373), resourceCulture);
    }
    
    internal static string LocalizedText162() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868362), resourceCulture);
    }
    
    internal static string LocalizedText163() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868448), resourceCulture);
    }
    
    internal static string LocalizedText164() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868422), resourceCulture);
    }
    
    internal static string LocalizedText165() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868540), resourceCulture);
    }
    
    internal static string LocalizedText166() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868498), resourceCulture);
    }
    
    internal static string LocalizedText167() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868592), resourceCulture);
    }
    
    internal static string LocalizedText168() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868574), resourceCulture);
    }
    
    internal static string LocalizedText169() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868668), resourceCulture);
    }
    
    internal static string LocalizedText170() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868634), resourceCulture);
    }
    
    internal static string LocalizedText171() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868731), resourceCulture);
    }
    
    internal static string LocalizedText172() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868696), resourceCulture);
    }
    
    internal static string LocalizedText173() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868793), resourceCulture);
    }
    
    internal static string LocalizedText174() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868742), resourceCulture);
    }
    
    internal static string LocalizedText175() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868860), resourceCulture);
    }
    
    internal static string LocalizedText176() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868818), resourceCulture);
    }
    
    internal static string LocalizedText177() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868808), resourceCulture);
    }
    
    internal static string LocalizedText178() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868910), resourceCulture);
    }
    
    internal static string LocalizedText179() {
        return GetResourceManager().GetString(StringTable.Lookup(1231868866), resourceCulture);
    }
    
    /// <summary>
    /// This accessor has no culture parameter. Getting the text in a second language means calling
    /// SetCulture first, which also changes what every other accessor returns until the culture is
    /// set again.
    /// </summary>
    internal static string LocalizedText180() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866918), resourceCulture);
    }
    
    internal static string LocalizedText181() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866906), resourceCulture);
    }
    
    internal static string LocalizedText182() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867006), resourceCulture);
    }
    
    internal static string LocalizedText183() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866960), resourceCulture);
    }
    
    internal static string LocalizedText184() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867058), resourceCulture);
    }
    
    internal static string LocalizedText185() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867028), resourceCulture);
    }
    
    internal static string LocalizedText186() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867126), resourceCulture);
    }
    
    internal static string LocalizedText187() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867114), resourceCulture);
    }
    
    internal static string LocalizedText188() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867086), resourceCulture);
    }
    
    internal static string LocalizedText189() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867170), resourceCulture);
    }
    
    internal static string LocalizedText190() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867142), resourceCulture);
    }
    
    internal static string LocalizedText191() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867253), resourceCulture);
    }
    
    internal static string LocalizedText192() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867232), resourceCulture);
    }
    
    internal static string LocalizedText193() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867231), resourceCulture);
    }
    
    internal static string LocalizedText194() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867210), resourceCulture);
    }
    
    internal static string LocalizedText195() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867322), resourceCulture);
    }
    
    internal static string LocalizedText196() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867306), resourceCulture);
    }
    
    internal static string LocalizedText197() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867290), resourceCulture);
    }
    
    internal static string LocalizedText198() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867274), resourceCulture);
    }
    
    internal static string LocalizedText199() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867366), resourceCulture);
    }
    
    internal static string LocalizedText200() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867346), resourceCulture);
    }
    
    internal static string LocalizedText201() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867342), resourceCulture);
    }
    
    internal static string LocalizedText202() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867450), resourceCulture);
    }
    
    internal static string LocalizedText203() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867432), resourceCulture);
    }
    
    internal static string LocalizedText204() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867398), resourceCulture);
    }
    
    internal static string LocalizedText205() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867508), resourceCulture);
    }
    
    internal static string LocalizedText206() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867490), resourceCulture);
    }
    
    internal static string LocalizedText207() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867485), resourceCulture);
    }
    
    internal static string LocalizedText208() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867572), resourceCulture);
    }
    
    internal static string LocalizedText209() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867567), resourceCulture);
    }
    
    internal static string LocalizedText210() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867526), resourceCulture);
    }
    
    internal static string LocalizedText211() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867643), resourceCulture);
    }
    
    internal static string LocalizedText212() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867605), resourceCulture);
    }
    
    internal static string LocalizedText213() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867599), resourceCulture);
    }
    
    internal static string LocalizedText214() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867705), resourceCulture);
    }
    
    internal static string LocalizedText215() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867667), resourceCulture);
    }
    
    internal static string LocalizedText216() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867660), resourceCulture);
    }
    
    internal static string LocalizedText217() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867769), resourceCulture);
    }
    
    internal static string LocalizedText218() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867730), resourceCulture);
    }
    
    internal static string LocalizedText219() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867727), resourceCulture);
    }
    
    internal static string LocalizedText220() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867810), resourceCulture);
    }
    
    internal static string LocalizedText221() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867801), resourceCulture);
    }
    
    internal static string LocalizedText222() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867900), resourceCulture);
    }
    
    internal static string LocalizedText223() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867859), resourceCulture);
    }
    
    internal static string LocalizedText224() {
        return GetResourceManager().GetString(StringTable.Lookup(1231867854), resourceCulture);
    }
    
    /// <summary>
    /// Each call repeats the same three steps as its siblings: get the shared manager, get the name
    /// from StringTable.Lookup, then look the name up in the current culture.
    /// </summary>
    internal static string LocalizedText225() {
        return GetResourceManager().GetString(StringTable.Lookup(1231865917), resourceCulture);
    }
    
    internal static string LocalizedText226() {
        return GetResourceManager().GetString(StringTable.Lookup(1231865896), resourceCulture);
    }
    
    /// <summary>
    /// This image accessor is placed among the text accessors, but it behaves exactly like the
    /// earlier image group. It fetches an object under the current culture and then casts it.
    /// </summary>
    internal static System.Drawing.Bitmap LocalizedImage09() {
        object obj = GetResourceManager().GetObject(StringTable.Lookup(1231865863), resourceCulture);
        // The cast fails with InvalidCastException if the entry found holds a non-Bitmap object,
        // even when a parent culture would have held a Bitmap, because the fallback stops at the
        // first culture that contains the name.
        return ((System.Drawing.Bitmap)(obj));
    }
    
    internal static string LocalizedText227() {
        return GetResourceManager().GetString(StringTable.Lookup(1231865973), resourceCulture);
    }
    
    internal static string LocalizedText228() {
        return GetResourceManager().GetString(StringTable.Lookup(1231865940), resourceCulture);
    }
    
    internal static string LocalizedText229() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866039), resourceCulture);
    }
    
    internal static string LocalizedText230() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866006), resourceCulture);
    }
    
    internal static string LocalizedText231() {
        return GetResourceManager().GetString(StringTable.Lookup(1231865993), resourceCulture);
    }
    
    internal static string LocalizedText232() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866084), resourceCulture);
    }
    
    internal static string LocalizedText233() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866067), resourceCulture);
    }
    
    internal static string LocalizedText234() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866062), resourceCulture);
    }
    
    internal static string LocalizedText235() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866173), resourceCulture);
    }
    
    internal static string LocalizedText236() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866135), resourceCulture);
    }
    
    internal static string LocalizedText237() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866113), resourceCulture);
    }
    
    internal static string LocalizedText238() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866235), resourceCulture);
    }
    
    internal static string LocalizedText239() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866197), resourceCulture);
    }
    
    internal static string LocalizedText240() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866188), resourceCulture);
    }
    
    internal static string LocalizedText241() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866279), resourceCulture);
    }
    
    internal static string LocalizedText242() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866270), resourceCulture);
    }
    
    internal static string LocalizedText243() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866249), resourceCulture);
    }
    
    internal static string LocalizedText244() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866336), resourceCulture);
    }
    
    internal static string LocalizedText245() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866331), resourceCulture);
    }
    
    internal static string LocalizedText246() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866418), resourceCulture);
    }
    
    internal static string LocalizedText247() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866413), resourceCulture);
    }
    
    internal static string LocalizedText248() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866369), resourceCulture);
    }
    
    internal static string LocalizedText249() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866495), resourceCulture);
    }
    
    internal static string LocalizedText250() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866477), resourceCulture);
    }
    
    internal static string LocalizedText251() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866446), resourceCulture);
    }
    
    internal static string LocalizedText252() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866556), resourceCulture);
    }
    
    internal static string LocalizedText253() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866541), resourceCulture);
    }
    
    /// <summary>
    /// The last image accessor uses the same pattern and the same shared culture as every other
    /// accessor in the class.
    /// </summary>
    internal static System.Drawing.Bitmap LocalizedImage10() {
        object obj = GetResourceManager().GetObject(StringTable.Lookup(1231866523), resourceCulture);
        // A null from GetObject again passes through as null, so a missing image reaches the
        // caller as null rather than as an exception.
        return ((System.Drawing.Bitmap)(obj));
    }
    
    /// <summary>
    /// Text accessors after the last image behave the same as those before it. Placement inside the
    /// class changes neither the lookup nor the culture that is used.
    /// </summary>
    internal static string LocalizedText254() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866505), resourceCulture);
    }
    
    internal static string LocalizedText255() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866601), resourceCulture);
    }
    
    internal static string LocalizedText256() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866569), resourceCulture);
    }
    
    internal static string LocalizedText257() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866665), resourceCulture);
    }
    
    internal static string LocalizedText258() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866633), resourceCulture);
    }
    
    internal static string LocalizedText259() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866710), resourceCulture);
    }
    
    /// <summary>
    /// The culture used is whatever SetCulture last stored, or the thread's UI culture when nothing
    /// was stored, so tests that call SetCulture affect every later accessor call in the same
    /// process.
    /// </summary>
    internal static string LocalizedText260() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866807), resourceCulture);
    }
    
    /// <summary>
    /// This final accessor, like all the others, returns null for an absent entry and throws for a
    /// non-string one. It relies on the shared manager that GetResourceManager creates on first
    /// use.
    /// </summary>
    internal static string LocalizedText261() {
        return GetResourceManager().GetString(StringTable.Lookup(1231866772), resourceCulture);
    }
    
}
