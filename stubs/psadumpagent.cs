// Stand-in for the agent framework (psadumpagent) and psabackupcommon: the environment, the psa database on
// MariaDB through MySqlConnector, the api-cli call, and the content files that are copied into the output folder.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using MySqlConnector;
using psadumpschema;
using psadumpschema.Types;

namespace psadumpagent
{
    public class DumpParams
    {
        public bool ForConflicts;
    }

    public class DumpEnv
    {
        public DumpParams Params = new DumpParams();
        public string ConnectionString;
        public string PleskDir;
        public List<string> Warnings = new List<string>();
        public List<string> Errors = new List<string>();

        public DumpEnv(string connectionString, string pleskDir)
        {
            ConnectionString = connectionString;
            PleskDir = pleskDir;
        }

        public void addWarning(string message, string details)
        {
            Warnings.Add(message + ": " + details);
        }

        public void onError(string message, Exception ex)
        {
            Errors.Add(message + ": " + ex.Message);
        }

        public string getCustomButtonFile(string fileName)
        {
            return Path.Combine(PleskDir, "admin", "htdocs", "images", "custom_buttons", fileName);
        }

        public void execApiCli(string utility, IDictionary<string, string> arguments)
        {
            var startInfo = new ProcessStartInfo(Path.Combine(PleskDir, "bin", utility));
            foreach (var argument in arguments)
            {
                startInfo.ArgumentList.Add(argument.Key);
                if (argument.Value != null)
                {
                    startInfo.ArgumentList.Add(argument.Value);
                }
            }
            using (var process = Process.Start(startInfo))
            {
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new ApiCliExecutionException(utility, new ExecutionResult(process.ExitCode));
                }
            }
        }
    }

    public class ExecutionResult
    {
        public int ExitCode;

        public ExecutionResult(int exitCode)
        {
            ExitCode = exitCode;
        }
    }

    public class ApiCliExecutionException : Exception
    {
        public ExecutionResult ExecutionResult;

        public ApiCliExecutionException(string utility, ExecutionResult executionResult)
            : base(string.Format("{0} exited with code {1}", utility, executionResult.ExitCode))
        {
            ExecutionResult = executionResult;
        }
    }

    public class SilentException : Exception
    {
        public SilentException(string message) : base(message)
        {
        }
    }

    public class PSADatabase
    {
        private readonly string m_connectionString;

        public PSADatabase(string connectionString)
        {
            m_connectionString = connectionString;
        }

        public PSASQLRecordSet query(string sql)
        {
            using (var connection = new MySqlConnection(m_connectionString))
            {
                connection.Open();
                using (var reader = new MySqlCommand(sql, connection).ExecuteReader())
                {
                    return new PSASQLRecordSet(reader);
                }
            }
        }

        public string escape(string value)
        {
            return MySqlHelper.EscapeString(value);
        }
    }

    public class PSASQLRecordSet : IDisposable
    {
        private readonly List<Dictionary<string, string>> m_rows = new List<Dictionary<string, string>>();
        private int m_current = -1;

        internal PSASQLRecordSet(MySqlDataReader reader)
        {
            while (reader.Read())
            {
                var row = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    row[reader.GetName(i)] = reader.IsDBNull(i) ? null : Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture);
                }
                m_rows.Add(row);
            }
        }

        public bool next()
        {
            return ++m_current < m_rows.Count;
        }

        public string this[string name]
        {
            get { return getItemByName(name); }
        }

        public string getItemByName(string name)
        {
            return m_rows[m_current][name];
        }

        public int getInt32(string name)
        {
            return int.Parse(getItemByName(name), CultureInfo.InvariantCulture);
        }

        public T getEnum<T>(string name) where T : struct
        {
            return Enum.Parse<T>(getItemByName(name), true);
        }

        public void Dispose()
        {
        }
    }

    public class FileNameStructureCreator
    {
        public string OutputFolder;

        public FileNameStructureCreator(string outputFolder)
        {
            OutputFolder = outputFolder;
        }

        public string getFileName(object owner, string name)
        {
            var named = owner as INamedDumpObject;
            return named == null ? name : Path.Combine(named.Name, name);
        }
    }

    public class ContentBuilder
    {
        private readonly PsaDumpagent m_dumpAgent;

        public ContentBuilder(PsaDumpagent dumpAgent)
        {
            m_dumpAgent = dumpAgent;
        }

        public void AddFileToContent(IContentOwner contentOwner, CidType type, string filePath, object owner, string name)
        {
            var relativePath = m_dumpAgent.FsCreator.getFileName(owner, name);
            var targetPath = Path.Combine(m_dumpAgent.FsCreator.OutputFolder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(targetPath));
            File.Copy(filePath, targetPath, true);
            contentOwner.content.Add(new ContentFile { type = type, path = relativePath });
        }
    }

    public class PsaDumpagent
    {
        public DumpEnv DumpEnv;
        public PSADatabase Db;
        public FileNameStructureCreator FsCreator;

        public PsaDumpagent(DumpEnv dumpEnv, FileNameStructureCreator fsCreator)
        {
            DumpEnv = dumpEnv;
            Db = new PSADatabase(dumpEnv.ConnectionString);
            FsCreator = fsCreator;
        }

        public ContentBuilder CreateContentBuilder()
        {
            return new ContentBuilder(this);
        }
    }
}

namespace psabackupcommon
{
    public static class CommonEnv
    {
        public static string GetTempFileName()
        {
            return Path.GetTempFileName();
        }
    }

    public static class FileUtils
    {
        public static void DeleteFile(string path)
        {
            File.Delete(path);
        }
    }
}
