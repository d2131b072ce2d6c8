using System;
using System.IO;
using System.Text;
using MelvaBex.CATax.Library.Client.Virtualization;
using Xunit;

namespace Program.Tests.LibraryClient
{
    /// <summary>
    /// 025: the stdio-like handle API of the virtual files over a file on disk.
    /// </summary>
    public class VirtualFileManagerTests
    {
        static readonly int ReadOnly = (int)(stdio.OFlags.O_RDONLY | stdio.OFlags.O_BINARY);
        static readonly int DenyNone = (int)stdio.ShFlags.SH_DENYNO;

        static string LocalFile(string text)
        {
            var folder = Path.Combine(Path.GetTempPath(), "vfm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".dat");
            File.WriteAllText(path, text);
            return path;
        }

        static string Read(int handle, uint? count = null) => Encoding.ASCII.GetString(VirtualFileManager.Instance.ReadFromFile(handle, count));

        /// <summary>
        /// The stream over a virtual file on disk reads up to its length.
        /// </summary>
        [Fact]
        public void AFileOnDiskIsReadThroughItsStream()
        {
            using (var stream = VirtualFileManager.Instance.OpenFile(LocalFile("0123456789ABCDEF")).OpenStream())
                Assert.Equal("0123456789ABCDEF", new StreamReader(stream).ReadToEnd());
        }

        /// <summary>
        /// A library resource named by its path comes from the library provider 003's
        /// start-up registers (the files in the library's folder).
        /// </summary>
        [Fact]
        public void LibraryResourceIsServedAsAVirtualFile()
        {
            var files = VirtualFileManager.Instance;
            var name = Guid.NewGuid().ToString("N") + ".xml";
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
            File.WriteAllText(path, "<Root><Service jur='CRA'/></Root>");
            try
            {
                var handle = files.Open("library://T1/2024/" + name, ReadOnly, DenyNone);
                Assert.False(files.IsLocalFile(handle));
                Assert.Equal("<Root>", Read(handle, 6));
                Assert.Equal(26, files.SeekFile(handle, -7, SeekOrigin.End));
                Assert.Equal("</Root>", Read(handle));
                Assert.True(files.CloseFile(handle));

                Assert.Throws<FileNotFoundException>(() => files.Open("library://T1/2024/missing-" + name, ReadOnly, DenyNone));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void WritesSharingDeniedAndMissingFilesAreRefused()
        {
            var files = VirtualFileManager.Instance;
            var path = LocalFile("text");

            Assert.Throws<InvalidOperationException>(() => files.Open(path, (int)stdio.OFlags.O_RDWR, DenyNone));
            Assert.Throws<InvalidOperationException>(() => files.Open(path, ReadOnly, (int)stdio.ShFlags.SH_DENYRW));
            Assert.Throws<FileNotFoundException>(() => files.Open(path + ".missing", ReadOnly, DenyNone));
        }

        /// <summary>
        /// A write through the stream takes its bytes from the buffer's offset and puts them at
        /// the stream's position.
        /// </summary>
        [Fact]
        public void AStreamWriteLandsAtItsPosition()
        {
            using (var stream = VirtualFileManager.Instance.OpenFile(LocalFile("0123456789")).OpenStream())
            {
                stream.Position = 2;
                stream.Write(Encoding.ASCII.GetBytes("xAB"), 1, 2);
                Assert.Equal(4, stream.Position);
                stream.Position = 0;
                Assert.Equal("01AB456789", new StreamReader(stream).ReadToEnd());
            }
        }

        /// <summary>
        /// A read stops at Length: the bytes past it are not returned and Position stays there.
        /// </summary>
        [Fact]
        public void AReadStopsAtTheFilesLength()
        {
            var file = VirtualFileManager.Instance.OpenFile(LocalFile("0123456789"));
            file.Length = 6;
            file.Position = 4;
            Assert.Equal("45\0\0", Encoding.ASCII.GetString(file.ReadBytes(4)));
            Assert.Equal(6, file.Position);
            Assert.Equal(0, file.ReadInt32());
            Assert.Equal(6, file.Position);
            Assert.True(VirtualFileManager.Instance.CloseFile(file.HandleInt32));
        }
    }
}
