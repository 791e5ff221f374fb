using System;
using System.Collections.Generic;
using System.IO;
using Obtato.Seikyu.BizLogic.Data;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.DataSource.Core;
using Obtato.Seikyu.BizLogic.DI;
using Unity;

namespace Obtato.Seikyu.Tests
{
    /// <summary>
    /// Registers what the program's start registers before the data layer (a logger and the data error
    /// message), runs the data layer's initializer once, and makes new data files as the program does.
    /// </summary>
    public static class TestEnvironment
    {
        private static bool _initialized;

        public class Logger : Slf.ILogger
        {
            public readonly List<string> Lines = new List<string>();

            public void Debug(string format, params object[] args) { Lines.Add(format); }
            public void Info(string format, params object[] args) { Lines.Add(format); }
            public void Warn(Exception exception, string format, params object[] args) { Lines.Add(format); }
            public void Error(Exception exception) { Lines.Add(exception.Message); }
            public void Error(string format, params object[] args) { Lines.Add(format); }
            public void Error(Exception exception, string format, params object[] args) { Lines.Add(format); }
            public void Write(string message) { Lines.Add(message); }
        }

        public class ErrorMessage : IDataAccessErrorMessage
        {
            public static int Shown;

            public void Show() { Shown++; }
        }

        public static IUnityContainer Container
        {
            get
            {
                var container = UnitySingleton.Instance.Container;
                if (!_initialized)
                {
                    container.RegisterInstance<Slf.ILogger>(new Logger());
                    container.RegisterType<IDataAccessErrorMessage, ErrorMessage>();
                    new BizLogicDataDIInitializer().Initialize();
                    _initialized = true;
                }
                return container;
            }
        }

        public static string NewDirectory()
        {
            var dir = Path.Combine(Path.GetTempPath(), "SeikyuTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Copies a new template to a data file and makes it the current data, as new data is made.</summary>
        public static string NewDataFile()
        {
            var dir = NewDirectory();
            var template = Path.Combine(dir, "template.SD22");
            DataBaseSchema.CreateDataBase(template);
            var dataFile = Path.Combine(dir, "Company.SD22");
            File.Copy(template, dataFile);
            var unused = Container;
            DataBaseEngine.ChangeCurrentDataSource(dataFile);
            return dataFile;
        }
    }
}
