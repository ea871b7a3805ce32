// Stand-in for Aspose.Email's PST storage (no served package reads or writes PST). It keeps its
// own file format: a log of records (folder, message, display name), each written to the file at
// once, so that the file grows with its content. Messages are kept as their MIME bytes (MimeKit).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aspose.Email.Mapi;
using MimeKit;

namespace Aspose.Email.Storage.Pst
{
    /// <summary>
    /// The version argument is ignored: this stub always writes its own record format, whereas
    /// Aspose.Email writes an ANSI or a Unicode PST as asked.
    /// </summary>
    public enum FileFormatVersion { Ansi, Unicode }

    public class PersonalStorage : IDisposable
    {
        const string Magic = "PSTSTANDIN1";
        readonly FileStream file;
        readonly List<FolderInfo> folders = new List<FolderInfo>();
        internal readonly List<MessageInfo> Messages = new List<MessageInfo>();

        PersonalStorage(FileStream stream)
        {
            file = stream;
            Store = new MessageStore(this);
        }

        public MessageStore Store { get; }

        public FolderInfo RootFolder => folders[0];

        public static PersonalStorage Create(string path, FileFormatVersion version)
        {
            var pst = new PersonalStorage(new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete));
            pst.Append(w => w.Write(Magic));
            pst.AddFolder(-1, "", "IPF.Note");
            return pst;
        }

        public static PersonalStorage FromFile(string path)
        {
            var pst = new PersonalStorage(new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete));
            var reader = new BinaryReader(pst.file);
            try
            {
                if (reader.ReadString() != Magic)
                    throw new InvalidDataException(path + " is not a PST file of this stand-in.");
            }
            catch
            {
                // A file that is not a PST is let go at once, as a file that opens is at Dispose.
                pst.Dispose();
                throw;
            }
            try
            {
                while (pst.file.Position < pst.file.Length)
                {
                    byte kind = reader.ReadByte();
                    if (kind == 'F')
                        pst.folders.Add(new FolderInfo(pst, reader.ReadInt32(), reader.ReadInt32(), reader.ReadString(), reader.ReadString()));
                    else if (kind == 'M')
                    {
                        var info = new MessageInfo(reader.ReadInt32(), reader.ReadString(), reader.ReadInt32(), pst.file.Position);
                        pst.Messages.Add(info);
                        pst.file.Seek(info.Length, SeekOrigin.Current);
                    }
                    else
                        pst.Store.DisplayName = reader.ReadString();
                }
            }
            catch (EndOfStreamException)
            {
                // A cut record ends the file; a message cut short stays listed and fails to extract.
            }
            return pst;
        }

        internal FolderInfo FindFolder(int id) => folders.First(f => f.Id == id);

        internal IEnumerable<FolderInfo> Children(int id) => folders.Where(f => f.ParentId == id);

        internal FolderInfo AddFolder(int parentId, string name, string containerClass)
        {
            if (parentId >= 0 && Children(parentId).Any(f => f.DisplayName == name))
                throw new InvalidOperationException("A folder named '" + name + "' already exists.");
            var folder = new FolderInfo(this, folders.Count, parentId, name, containerClass);
            Append(w => { w.Write((byte)'F'); w.Write(folder.Id); w.Write(parentId); w.Write(name); w.Write(containerClass); });
            folders.Add(folder);
            return folder;
        }

        internal string AddMessage(int folderId, MapiMessage message)
        {
            var bytes = new MemoryStream();
            message.Mime.WriteTo(bytes);
            long start = 0;
            Append(w => { w.Write((byte)'M'); w.Write(folderId); w.Write(message.Subject ?? ""); w.Write((int)bytes.Length); w.Flush(); start = file.Position; w.Write(bytes.ToArray()); });
            Messages.Add(new MessageInfo(folderId, message.Subject ?? "", (int)bytes.Length, start));
            // The ID given back is the message's position in this storage's list, as text, not an
            // Aspose.Email entry ID.
            return (Messages.Count - 1).ToString();
        }

        public MapiMessage ExtractMessage(MessageInfo info)
        {
            var bytes = new byte[info.Length];
            file.Seek(info.Offset, SeekOrigin.Begin);
            int read = 0, n;
            while (read < bytes.Length && (n = file.Read(bytes, read, bytes.Length - read)) > 0)
                read += n;
            if (read < bytes.Length)
                throw new InvalidDataException("The message '" + info.Subject + "' is cut short in the file.");
            return new MapiMessage(MimeMessage.Load(new MemoryStream(bytes)));
        }

        internal void Append(Action<BinaryWriter> write)
        {
            file.Seek(0, SeekOrigin.End);
            var writer = new BinaryWriter(file);
            write(writer);
            writer.Flush();
        }

        public void Dispose() => file.Dispose();
    }

    public class MessageStore
    {
        readonly PersonalStorage storage;

        internal MessageStore(PersonalStorage owner) => storage = owner;

        public string DisplayName { get; internal set; }

        public void ChangeDisplayName(string name)
        {
            storage.Append(w => { w.Write((byte)'N'); w.Write(name); });
            DisplayName = name;
        }
    }

    public class FolderInfo
    {
        readonly PersonalStorage storage;
        internal readonly int Id, ParentId;

        internal FolderInfo(PersonalStorage owner, int id, int parentId, string name, string containerClass)
        {
            storage = owner;
            Id = id;
            ParentId = parentId;
            DisplayName = name;
            ContainerClass = containerClass;
        }

        public string DisplayName { get; }

        public string ContainerClass { get; }

        public IList<FolderInfo> GetSubFolders() => storage.Children(Id).ToList();

        public FolderInfo GetSubFolder(string name) => storage.Children(Id).FirstOrDefault(f => f.DisplayName == name);

        public FolderInfo AddSubFolder(string name) => AddSubFolder(name, "IPF.Note");

        public FolderInfo AddSubFolder(string name, string containerClass) => storage.AddFolder(Id, name, containerClass);

        public IList<MessageInfo> GetContents() => storage.Messages.Where(m => m.FolderId == Id).ToList();

        public string AddMessage(MapiMessage message) => storage.AddMessage(Id, message);
    }

    public class MessageInfo
    {
        internal readonly int FolderId, Length;
        internal readonly long Offset;

        internal MessageInfo(int folderId, string subject, int length, long offset)
        {
            FolderId = folderId;
            Subject = subject;
            Length = length;
            Offset = offset;
        }

        public string Subject { get; }
    }
}
