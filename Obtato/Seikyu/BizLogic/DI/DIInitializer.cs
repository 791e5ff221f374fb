/*
 * Loads a fixed list of types by "ClassName, AssemblyName" strings, creates each one, and runs its
 * Initialize in list order so that every listed assembly can register its own dependencies.
 */
#region

using System;
using System.Reflection;

#endregion

namespace Obtato.Seikyu.BizLogic.DI
{
    /// <summary>
    ///     Di初期化クラスです。
    /// </summary>
    public class DIInitializer : IDIInitializer
    {
        #region interface

        /// <summary>
        ///     DI初期化処理を行います。
        /// </summary>
        public void Initialize()
        {
            string[] list =
            {
                "Obtato.Seikyu.Presentation.FormEdit.UnityInitializer, Obtato.Seikyu.Presentation.FormEdit",
                "Obtato.Seikyu.BizLogic.Data.BizLogicDataDIInitializer, Obtato.Seikyu.BizLogic.Data",
                "Obtato.Seikyu.Converter.UnityInitializer, Obtato.Seikyu.Converter"
            };

            //ループ（Convert)
            foreach (string s in list)
            {
                //Initializeで定義したItemを使う（AssemblyとClassに分ける）
                string[] split = (s).Split(',');
                // Index 1 is the assembly and index 0 is the class. Trim removes the space left
                // after the comma, so " Obtato.Seikyu.Converter" becomes
                // "Obtato.Seikyu.Converter".
                string assemblyName = split[1].Trim();
                string className = split[0].Trim();

                //インスタンスを作成
                Assembly asm = Assembly.Load(assemblyName);
                Type type = asm.GetType(className);
                // GetType returns null for an unknown class name, and the as cast yields null for
                // a type that is not an IDIInitializer. In either case the Initialize call below
                // throws.
                IDIInitializer instance = Activator.CreateInstance(type) as IDIInitializer;

                instance.Initialize();
            }
        }

        #endregion
    }
}
