using System;
using System.Data;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Reflection;
using System.Reflection.Emit;
using System.IO;


namespace Main
{
    public partial class App : Application
    {

    }

    /*
     * For the demo sake, I chose one plugin with 
     * UI+Model; another one just module-only. 
     */

    public class Mainframe
    {
        /// <summary>
        /// Plug-in names in load order. They serve as both the dictionary keys and the button
        /// captions.
        /// </summary>
        private List<string> _lstPlugins = null;
        private Dictionary<string, UserControl> _dictUserControl = null;
        private Dictionary<string, object> _dictPluginData = null;

        public Mainframe()
        {
            _lstPlugins = new List<string>();
            _dictUserControl = new Dictionary<string, UserControl>();
            _dictPluginData = new Dictionary<string, object>();
        }

        /// <summary>
        /// Each name is added only after its load call returns, so a load that throws gets no
        /// button. Calling this twice throws, because Dictionary.Add rejects the repeated keys.
        /// </summary>
        public void LoadPlugins()
        {
            string name = "UI";
            LoadUIPlugin(name);
            _lstPlugins.Add(name);

            name = "Image";
            LoadImagePlugin(name);
            _lstPlugins.Add(name);
        }

        public List<string> PluginNames
        {
            get
            {
                return _lstPlugins;
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a name that was never loaded. Returns null when the
        /// plug-in failed to load.
        /// </summary>
        public UserControl SelectControl(string name)
        {
            return _dictUserControl[name];
        }

        public object SelectPluginData(string name)
        {
            return _dictPluginData[name];
        }

        public void LoadUIPlugin(string name)
        {
            object objData = null;
            UserControl ucPlugin = null;

            // initialize Model first
            MyModel model = new MyModel();
            // The model type is built at runtime, so the host and the plug-in share no
            // compile-time type. The UI reaches it only through data binding.
            objData = model.InitializePluginData();

            _dictPluginData.Add(name, objData);

            // now load the plugin UI
            string pluginPath = Path.GetFullPath("../../../ExtPlugin/UI.dll");

            // remove dependency on Model, just pass data to the plugin as object
            ucPlugin = LoadUserControlPlugin(pluginPath);


            _dictUserControl.Add(name, ucPlugin);
        }

        public void LoadImagePlugin(string name)
        {
            UserControl ucPlugin = null;
            // objData stays null, so selecting this plug-in sets a null DataContext.
            object objData = null;
            // Assembly.LoadFile needs an absolute path, hence GetFullPath. The relative part
            // resolves against the current working directory.
            string pluginPath = Path.GetFullPath("../../../ExtPlugin/ImageViewer.exe");
            ucPlugin = LoadUserControlPlugin(pluginPath);

            _dictUserControl.Add(name, ucPlugin);

            // For the sake of demo, we know plugin has such property
            // Or else, we need to perform dynamic duck-typing here
            string pictureFile = Path.GetFullPath("../../../ExtPlugin/funny-pictures-cat-plans-your-doom.jpg");
            // LoadUserControlPlugin returns null on any failure, so the property is set only on a
            // control that was actually created.
            if(ucPlugin != null)
            {
                Type t = ucPlugin.GetType();
                // Assumes the control exposes a settable CurrentImagePath property of type string.
                t.GetProperty("CurrentImagePath").SetValue(ucPlugin, pictureFile, null);
            }

            // Just an example; can be anything
            _dictPluginData.Add(name, objData);            
        }

        /// <summary>
        /// Instantiates the first type whose direct base is UserControl. Types deriving through
        /// another class are skipped. Returns null when no type matches, or when loading, type
        /// enumeration or construction throws.
        /// </summary>
        private UserControl LoadUserControlPlugin(string pluginPath)
        {
            UserControl ucRes = null;

            try
            {   
                Assembly assem = Assembly.LoadFile(pluginPath);
                Type[] types = assem.GetTypes();
                foreach (Type type in types)
                {
                    if (type.BaseType == typeof(UserControl))
                    {
                        ucRes = Activator.CreateInstance(type) as UserControl;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }

            return ucRes;
        }
    }

    /*
     * Example to demonstrate run time creation of data object
     * and its eventual usage
     */
    class MyModel
    {
        public object InitializePluginData()
        {
            /*
             * This code is equivalent (using Reflection.Emit) to the below
             * -------------------------------------------------------------
             * Class PDT 
             * {
             *    private string _FirstName;                
             *    public string FirstName
             *    {
             *        get
             *        {
             *           return _FirstName;
             *        }
             *        set
             *        {
             *            _FirstName = value;
             *        }
             *    }
             * }
             */

            // compile a temporary Type on the fly
            ModuleBuilder mdBuilder = this.CreateModule("PDAssembly", "PD");

            // Define a public class with one public property
            TypeBuilder tyBuilder = mdBuilder.DefineType("PDT", TypeAttributes.Public);

            // Create new temporary Type in Memory
            this.CreatePluginDataObject(tyBuilder);


            // Get the type, we can have multiple types here; even inside the list
            Type pluginDataType = tyBuilder.CreateType();

            // Create a new instane of our dynamically created type
            object pluginData = Activator.CreateInstance(pluginDataType);

            // Initialize the properties
            pluginDataType.GetProperty("FirstName").SetValue(pluginData, "Robin", null);
            // The type exists only at runtime, so its properties can only be set through
            // reflection.
            pluginDataType.GetProperty("LastName").SetValue(pluginData, "Sample", null);

            // Now, when we pass this object to our Plugin UI/Image Viewer, it should bind to these values

            return pluginData;

        }

        public void CreatePluginDataObject(TypeBuilder tb)
        {
            this.CreateProperty<string>(tb, "FirstName");
            this.CreateProperty<string>(tb, "LastName");

        }

        public ModuleBuilder CreateModule(string nameAssembly, string nameModule)
        {
            AssemblyName assemblyName = new AssemblyName(nameAssembly);
            AppDomain domain = System.Threading.Thread.GetDomain();
            // Every call defines a new dynamic assembly, so each InitializePluginData call yields
            // a separate PDT type.
            AssemblyBuilder assembly = domain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.RunAndSave);

            string fileName = nameModule + ".dll";

            ModuleBuilder modBuilder = assembly.DefineDynamicModule(nameModule, fileName);
            return modBuilder;
        }

        /// <summary>
        /// Emits a backing field named "_" + propName (for "FirstName", "_FirstName") plus get and
        /// set accessors.
        /// </summary>
        public void CreateProperty<propType>(TypeBuilder tb, string propName)
        {
            // declare a private _A field.  
            FieldBuilder field = tb.DefineField("_" + propName, typeof(propType), FieldAttributes.Private);

            // define the PropertyBuilder object  
            PropertyBuilder property = tb.DefineProperty(
                propName, System.Reflection.PropertyAttributes.None, typeof(propType), new Type[] { });

            // First, define the behavior of the accessor methods.  
            MethodBuilder getMethod = tb.DefineMethod(
                "get_" + propName,
                MethodAttributes.Public |
                MethodAttributes.SpecialName,
                typeof(propType),
                Type.EmptyTypes);

            // Intermediate Language stuff...  
            ILGenerator il = getMethod.GetILGenerator();
            // The accessor is an instance method, so argument 0 is the object whose field is read.
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, field);
            il.Emit(OpCodes.Ret);

            // Assembly makes the setter internal to the dynamic assembly, while the getter is public.
            MethodBuilder setMethod = tb.DefineMethod(
               "set_" + propName,
               MethodAttributes.Assembly |
               MethodAttributes.SpecialName,
               null,
               new Type[] { typeof(propType) });

            // Again some Intermediate Language stuff...  
            il = setMethod.GetILGenerator();
            // Argument 1 is the new value, stored into the field of argument 0.
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Stfld, field);
            il.Emit(OpCodes.Ret);

            // last, we must map the two methods created above to our PropertyBuilder to   
            // their corresponding behaviors, "get" and "set" respectively.   
            property.SetGetMethod(getMethod);
            // Without these mappings the accessor methods exist but are not tied to the property.
            property.SetSetMethod(setMethod);
        }
    }
}
