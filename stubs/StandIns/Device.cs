// Stand-in for the Windows system device enumerator: DsDevice lists the stand-in registry's entries
// of a category, each with a moniker that binds to the filter or to its property bag.
using System;
using System.Runtime.InteropServices.ComTypes;
using StandIns;

namespace DirectShowLib
{
    [System.Runtime.InteropServices.Guid("55272a00-42cb-11ce-8135-00aa004bb851")]
    public interface IPropertyBag
    {
        int Read(string propertyName, out object value, object errorLog);
        int Write(string propertyName, ref object value);
    }

    public class DsDevice
    {
        private readonly Registration entry;

        public DsDevice(Registration entry)
        {
            this.entry = entry;
            Mon = new DeviceMoniker(entry);
        }

        public IMoniker Mon { get; }

        public string Name => entry.Name;

        public string FriendlyName => entry.Name;

        /// <summary>
        /// Every entry gets a software-filter path of this form, capture devices included, whose
        /// device paths on Windows are built otherwise.
        /// </summary>
        public string DevicePath => "@device:sw:" + entry.Category.ToString("B") + "\\" + entry.ClassId.ToString("B");

        public Guid ClassID => entry.ClassId;

        public static DsDevice[] GetDevicesOfCat(Guid category)
        {
            return FilterRegistry.Entries.FindAll(e => e.Category == category).ConvertAll(e => new DsDevice(e)).ToArray();
        }

        /// <summary>The device's moniker: binds to a new filter, or to a property bag with its name and CLSID.</summary>
        public class DeviceMoniker : IMoniker, IPropertyBag
        {
            public DeviceMoniker(Registration entry)
            {
                Entry = entry;
            }

            public Registration Entry { get; }

            public void BindToObject(IBindCtx pbc, IMoniker pmkToLeft, ref Guid riidResult, out object ppvResult)
            {
                // The bind context and the interface asked for are ignored: a new filter object
                // comes back whatever riidResult names.
                ppvResult = Entry.Create();
            }

            public void BindToStorage(IBindCtx pbc, IMoniker pmkToLeft, ref Guid riid, out object ppvObj)
            {
                // Gives this same object for any riid, so the property bag answers only
                // FriendlyName, CLSID and DevicePath.
                ppvObj = this;
            }

            public int Read(string propertyName, out object value, object errorLog)
            {
                value = propertyName == "FriendlyName" ? Entry.Name : propertyName == "CLSID" ? Entry.ClassId.ToString("B") : propertyName == "DevicePath" ? new DsDevice(Entry).DevicePath : null;
                return value == null ? HResults.Fail : 0;
            }

            public int Write(string propertyName, ref object value) => HResults.Fail;

            public void GetDisplayName(IBindCtx pbc, IMoniker pmkToLeft, out string ppszDisplayName)
            {
                ppszDisplayName = new DsDevice(Entry).DevicePath;
            }

            public void GetClassID(out Guid pClassID) => pClassID = Entry.ClassId;

            public int IsDirty() => HResults.False;

            public void Load(IStream pStm) => throw new NotSupportedException();

            public void Save(IStream pStm, bool fClearDirty) => throw new NotSupportedException();

            public void GetSizeMax(out long pcbSize) => throw new NotSupportedException();

            public void Reduce(IBindCtx pbc, int dwReduceHowFar, ref IMoniker ppmkToLeft, out IMoniker ppmkReduced) => ppmkReduced = this;

            public void ComposeWith(IMoniker pmkRight, bool fOnlyIfNotGeneric, out IMoniker ppmkComposite) => throw new NotSupportedException();

            public void Enum(bool fForward, out IEnumMoniker ppenumMoniker) => ppenumMoniker = null;

            public int IsEqual(IMoniker pmkOtherMoniker) => (pmkOtherMoniker as DeviceMoniker)?.Entry == Entry ? 0 : HResults.False;

            public void Hash(out int pdwHash) => pdwHash = Entry.ClassId.GetHashCode();

            public int IsRunning(IBindCtx pbc, IMoniker pmkToLeft, IMoniker pmkNewlyRunning) => HResults.False;

            public void GetTimeOfLastChange(IBindCtx pbc, IMoniker pmkToLeft, out FILETIME pFileTime) => pFileTime = default(FILETIME);

            public void Inverse(out IMoniker ppmk) => throw new NotSupportedException();

            public void CommonPrefixWith(IMoniker pmkOther, out IMoniker ppmkPrefix) => throw new NotSupportedException();

            public void RelativePathTo(IMoniker pmkOther, out IMoniker ppmkRelPath) => throw new NotSupportedException();

            public void ParseDisplayName(IBindCtx pbc, IMoniker pmkToLeft, string pszDisplayName, out int pchEaten, out IMoniker ppmkOut) => throw new NotSupportedException();

            public int IsSystemMoniker(out int pdwMksys)
            {
                pdwMksys = 0;
                return HResults.False;
            }
        }
    }
}
