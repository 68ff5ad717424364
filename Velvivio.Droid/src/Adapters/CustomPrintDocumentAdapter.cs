/*
 * Sends an existing file to the Android print framework without changing it. OnLayout reports one
 * document named after the stored path. OnWrite then copies the file's raw bytes into the
 * descriptor the framework supplies and reports every page as written. The path given to the
 * constructor is the only state; it serves as both the document name and the file that is read.
 */
using Android.OS;
using Android.Print;
using Java.IO;
using System;

namespace Velvivio.Droid.Adapters
{
    class CustomPrintDocumentAdapter : PrintDocumentAdapter
    {
        String FileToPrint { get; }

        internal CustomPrintDocumentAdapter(String fileDesc)
        {
            FileToPrint = fileDesc;
        }

        public override void OnLayout(PrintAttributes oldAttributes, PrintAttributes newAttributes, CancellationSignal cancellationSignal, LayoutResultCallback callback, Bundle extras)
        {
            //if cancellation was requested  
            if (cancellationSignal.IsCanceled)
            {
                // A cancelled layout is still reported to the callback before returning, because
                // the framework waits for one of the layout callbacks.
                callback.OnLayoutCancelled();
                return;
            }

            PrintDocumentInfo pdi = new PrintDocumentInfo.Builder(FileToPrint)
                .SetContentType(PrintContentType.Document).Build();
            // Passing true marks the layout content as changed, so the framework goes on to
            // request content through OnWrite.
            callback.OnLayoutFinished(pdi, true);
        }

        public override void OnWrite(PageRange[] pages, ParcelFileDescriptor destination, CancellationSignal cancellationSignal, WriteResultCallback callback)
        {
            InputStream input = null;
            OutputStream output = null;
            try
            {
                input = new FileInputStream(FileToPrint);
                output = new FileOutputStream(destination.FileDescriptor);

                byte[] buf = new byte[1024];
                int bytesRead;

                // Read returns -1 at the end of the stream, so the loop runs only while it gets a
                // positive count. Each pass writes only the bytes it read, so a 2500-byte file is
                // copied as 1024, 1024 and 452.
                while ((bytesRead = input.Read(buf)) > 0)
                {
                    output.Write(buf, 0, bytesRead);
                }

                // The requested page ranges are not consulted, because the whole file was copied.
                callback.OnWriteFinished(new PageRange[] { PageRange.AllPages });

            }
            catch (FileNotFoundException e)
            {
                callback.OnWriteFailed(e.Message);
            }
            catch (Exception e)
            {
                callback.OnWriteFailed(e.Message);
            }
            finally
            {
                // Closing sits in its own try so that a failure to close is swallowed and does not
                // replace the result already sent to the callback.
                try
                {
                    if (input != null)
                    {
                        input.Close();
                    }

                    if (output != null)
                    {
                        output.Close();
                    }
                }
                catch (IOException)
                {
                    //ignore
                }
            }
        }
    }
}
