/*
 * Downloads files over HTTP in byte ranges, resuming partial downloads and checking results by
 * MD5. DonwloadFileToPath accepts an existing file whose hash matches, otherwise resumes from an
 * md5-named temp file beside the target and calls Request for the rest. Request starts an
 * asynchronous chain: RespCallback parses redirects and Content-Range, then ReadCallBack reads
 * 2048-byte chunks until a zero-byte read. Chunks are appended to the temp file through one shared
 * static stream, and completion re-runs DonwloadFileToPath, which renames and hashes the file
 * before the caller's callback fires.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

public class GTFileDownloader
{
	private const string LIBNAME = "sqlite_unity_plugin";  

	
    public delegate void OnResponseRead(RequestState state, int size);

    public delegate void OnDownloadComplete(RequestState state);

    public delegate void OnError(RequestState state);

    /// <summary>
    /// Per-request state passed as AsyncState through every callback; bufferRead is reused for each
    /// chunk, so readCallback sees only the current chunk before the next read overwrites it.
    /// </summary>
    public class RequestState
    {
        public int requestDataSize;
        public byte[] bufferRead;
		public GTHttpWebRequest request;
        public string url;
        public int rangeBegin;
        public int rangeEnd;
        public int size;
        public OnResponseRead readCallback;
        public OnDownloadComplete completeCallback;
        public OnError errorCallback;
        public object userData;

        public RequestState()
        {
            bufferRead = new byte[BUFFER_SIZE];
            requestDataSize = 0;
            request = null;
            // Stays -1 until a finished read sets it to the byte count received by this request.
            size = -1;
        }
    }

    public class DownloadFileInfo
    {
        public int full_size;
        public int downloaded_size;
        public int new_download_size;
    }

    public delegate void OnFileWrite(FileInfos info);

    public delegate void OnFileDownloadComplete(FileInfos info);

    public delegate void OnFileDownloadError(FileInfos info);
    
    /// <summary>
    /// Caller-facing record of one file download, carried as userData; size_wrote counts bytes on
    /// disk, including any resumed prefix.
    /// </summary>
    public class FileInfos
    {
        public string url;
        public string path;
        public int size;
        public string md5;
        public int size_wrote;
        public OnFileWrite write_callback;
        public OnFileDownloadComplete callback;
        public OnFileDownloadError error_callback;
    }

    /// <summary>
    /// Shared by all requests: once set, ReadCallBack closes a request after its current chunk
    /// instead of reading further, and neither the complete nor the error callback runs.
    /// </summary>
    private static bool abort = false;

    private static readonly int BUFFER_SIZE = 2048;

	[DllImport(LIBNAME , CallingConvention = CallingConvention.Cdecl)]
	private static extern string MD5_file(string path);
	

    /// <summary>
    /// Starts an asynchronous ranged request from begin to end, with the state object passed on to
    /// RespCallback or ErrorCallback. If setup throws, errorCallback runs before Request returns.
    /// </summary>
    public static void Request(string url,int begin,int end,OnResponseRead readCallback,OnDownloadComplete completeCallback,OnError errorCallback,object userData)
    {
        RequestState state = new RequestState();
        try
        {
            GTHttpWebRequest req = new GTHttpWebRequest(url);

            req.AddRange(begin, end);
            
            state.request = req;
            state.url = url;
            state.rangeBegin = begin;
            state.rangeEnd = end;
            state.readCallback = readCallback;
            state.completeCallback = completeCallback;
            state.errorCallback = errorCallback;
            state.userData = userData;
           
			req.BeginGetResponse(state,new GTHttpWebRequest.AsyncCallback(RespCallback),new GTHttpWebRequest.AsyncCallback(ErrorCallback));
		}
		catch(Exception e)
		{
			GTDebug.LogError(e.Message);
			if(state.errorCallback != null)
			{
				state.errorCallback(state);
			}
		}
    }

    private static void ErrorCallback(GTHttpWebRequest.AsyncResult result)
    {
		RequestState state = (RequestState)result.AsyncState;
        if(state.errorCallback != null)
        {
            state.errorCallback(state);
        }
    }

    private static void RespCallback(GTHttpWebRequest.AsyncResult result)
    {
		RequestState state = (RequestState)result.AsyncState;
        
        try
        {
            GTHttpWebRequest req = state.request;

            // Cuts off the length of "Location: " from the front, expecting the returned header
            // text to begin with its own name.
            string location = req.GetResponseHeader("Location");
            if (!string.IsNullOrEmpty(location))
            {
                // 重定向,需要做特殊处理
                location = location.Substring("Location: ".Length);
            }

            string sizeStr = req.GetResponseHeader("Content-Range");
            if (!string.IsNullOrEmpty(sizeStr))
            {
                // Drops anything before "bytes", leaving text such as "bytes 100-2047/5000"; a
                // header without "bytes" makes Substring throw, which the catch reports as an
                // error.
                sizeStr = sizeStr.Substring(sizeStr.IndexOf("bytes"));
            }

            if (!string.IsNullOrEmpty(location))
            {
                GTDebug.Log("redirect to:" + location);
                // 重新向定向的URL发起请求
                Request(location, state.rangeBegin, state.rangeEnd, state.readCallback, state.completeCallback, state.errorCallback, state.userData);
            }
            else if (!string.IsNullOrEmpty(sizeStr) && sizeStr.StartsWith("bytes"))
            {
                // For "bytes 100-2047/5000", space 5, dash 9 and slash 14 give begin 100, end 2047
                // and filesize 5000.
                int spaceIndex = sizeStr.IndexOf(' ');
                int dashIndex = sizeStr.IndexOf('-');
                int slashIndex = sizeStr.IndexOf('/');
                if (spaceIndex >= 0 && dashIndex >= 0 && slashIndex >= 0)
                {
                    string str_begin = sizeStr.Substring(spaceIndex + 1, dashIndex - spaceIndex - 1);
                    string str_end = sizeStr.Substring(dashIndex + 1, slashIndex - dashIndex - 1);
                    string str_filesize = sizeStr.Substring(slashIndex + 1);

                    int begin = Convert.ToInt32(str_begin);
                    int end = Convert.ToInt32(str_end);
                    int filesize = Convert.ToInt32(str_filesize);

                    // When the server answers with range 0-0, the request is reissued from 0 to
                    // the reported total with the same callbacks.
                    if(begin == 0 && end == 0)
                    {
                        Request(state.url, 0, filesize, state.readCallback, state.completeCallback, state.errorCallback, state.userData);
                    }
                    else
                    {
						// Starts the chunk loop; the return skips the Close below, so the stream
						// stays open for ReadCallBack.
						req.BeginReadStream(state.bufferRead, 0, BUFFER_SIZE, state,new GTHttpWebRequest.AsyncCallback(ReadCallBack),new GTHttpWebRequest.AsyncCallback(ErrorCallback));
						return ;
                    }
                }
            }
            else
            {
               
                // With no redirect and no Content-Range, the response text goes into the
                // exception, so the catch closes the request and calls errorCallback.
                throw new Exception("Content-Range error:\n" + req.EndGetResponse());
            }
        }
        catch (Exception e)
        {
            GTDebug.LogError("RespCallback error:" + e.Message);
			if(state.request != null)
			{
				state.request.Close();
			}
			if(state.errorCallback != null)
			{
				state.errorCallback(state);
			}
			return;
        }
		// Reached after a redirect or a 0-0 restart, where a new request has taken over, so the
		// old one is closed.
		if (state.request != null)
        {
            state.request.Close();
        }
    }

    /// <summary>
    /// Handles one completed chunk read: it schedules the next read into the same buffer, stops on
    /// abort, or treats a zero-byte read as the end of the stream.
    /// </summary>
    private static void ReadCallBack(GTHttpWebRequest.AsyncResult asyncResult)
    {
      
		RequestState state = (RequestState)asyncResult.AsyncState;
        try
        {
            GTHttpWebRequest req = state.request;

			int bytesRead = req.EndReadStream();
            if (bytesRead > 0)
            {
                if(state.readCallback != null)
                {
                    state.readCallback(state, bytesRead);
                }

                // A short read adds bytesRead, and a full read adds the buffer length of 2048,
                // which equals the requested count.
                if(bytesRead < BUFFER_SIZE)
                {
                    state.requestDataSize += bytesRead;
                }
                else
                {
                    state.requestDataSize += state.bufferRead.Length;
                }
                if (!abort)
                {
					req.BeginReadStream(state.bufferRead, 0, BUFFER_SIZE, state,new GTHttpWebRequest.AsyncCallback(ReadCallBack),new GTHttpWebRequest.AsyncCallback(ErrorCallback));
					
					return;
                }
                else
                {
					req.Close();
                }
            }
            else
            {
                GTDebug.Log("download complete:" + state.requestDataSize);
                req.Close();
                if(state.completeCallback != null)
                {
                    // The count covers only bytes from this request, not any resumed prefix, and
                    // is set only when a complete callback exists.
                    state.size = state.requestDataSize;
                    state.completeCallback(state);
                }
            }
        }
        catch(Exception e)
        {
            GTDebug.LogError("ReadCallBack error:" + e.Message);
			if(state.request != null)
			{
				state.request.Close();
			}
			if(state.errorCallback != null)
			{
				state.errorCallback(state);
			}
			return;
        }
		if( state.request != null)
		{
			state.request.Close();
		}
    }

    /// <summary>
    /// Hashing is done by the native library; callers compare the result case-insensitively.
    /// </summary>
    public static string Md5File(string path)
    {
		return MD5_file(path);
    }
    
    public static void DonwloadFileToPath(string url,string path,int size,string md5,OnFileWrite write_callback,OnFileDownloadComplete callback,OnFileDownloadError error_callback)
    {
		// Creates the target directory first so that both the final file and the temp file beside
		// it can be written.
		if (!new FileInfo(path).Directory.Exists) {
			new FileInfo(path).Directory.Create();
		}

        FileInfos info = new FileInfos();
        info.url = url;
        info.path = path;
        info.size = size;
        info.md5 = md5;
        info.write_callback = write_callback;
        info.callback = callback;
        info.error_callback = error_callback;
        info.size_wrote = 0;

        string recal_md5 = null;

        // 已下载成功
        if (File.Exists(path))
        {

            recal_md5 = Md5File(path);

            // A file already in place with a matching hash counts as fully downloaded, and
            // callback fires synchronously with size_wrote equal to size.
            if (recal_md5.ToLower() == md5.ToLower())
            {
                info.size_wrote = size;
                callback(info);
                return;
            }
            
            // 已有文件与当前资源不符
            File.Delete(path);
        }
        // 下载起点
        int begin = 0;
        // 下载终点
        int end = size;

        // The temp file is keyed by md5, not by file name, so a download resumes only toward the
        // same expected content.
        string tempPath = new FileInfo(path).DirectoryName + "/" + md5 + ".temp";
        if(File.Exists(tempPath))
        {
            // 已经下载部分
            begin = (int)new FileInfo(tempPath).Length; 

            // 已下载好的
            if (begin == size)
            {
                // A complete temp file is renamed to the target, and the method recurses so the
                // hash check above decides whether it is accepted.
                File.Move(tempPath, path);
				DonwloadFileToPath(url,path,size,md5,write_callback,callback,info.error_callback);
                return;
            }
            else if (begin > size)
            {
                // A temp file larger than expected is discarded, and the download restarts from
                // byte 0.
                GTDebug.LogError("file size error:" + url);
                File.Delete(tempPath);
                begin = 0;
            }
            // For example, with size 5000 and a 1200-byte temp file, the request starts at 1200
            // with end 5000 and reports 1200 already written.
            info.size_wrote = begin;
           
        }
        Request(url, begin, end, new OnResponseRead(OnDownloadFileRead), 
            new OnDownloadComplete(OnDownloadFileComplete), new OnError(OnDownloadFileError), info);
    }

    /// <summary>
    /// One stream is shared by all downloads: a chunk for a different temp path closes the current
    /// stream and opens the other file.
    /// </summary>
    private static FileStream m_file_opened;

    private static void OnDownloadFileRead(RequestState state, int size)
    {
        FileInfos info = (FileInfos)state.userData;
        string tempPath = new FileInfo(info.path).DirectoryName + "/" + info.md5 + ".temp";

        if (m_file_opened != null && m_file_opened.Name != tempPath)
        {
            CloseFileTemp();
        }
        if (m_file_opened == null)
        {
            // Append mode continues a resumed temp file rather than overwriting it.
            m_file_opened = File.Open(tempPath, FileMode.Append, FileAccess.Write);
        }
        if (m_file_opened != null)
        {
            m_file_opened.Write(state.bufferRead, 0, size);
            // Flushing each chunk keeps the temp file length in step with the bytes received, and
            // DonwloadFileToPath reads that length back as the resume point.
            m_file_opened.Flush();
            info.size_wrote += size;
        }
        if (info.write_callback != null)
        {
            info.write_callback(info);
        }
    }

    private static void OnDownloadFileComplete(RequestState state)
    {
        
        // Closes the stream before re-entering DonwloadFileToPath, which measures and renames the
        // temp file.
        CloseFileTemp();

        FileInfos info = (FileInfos)state.userData;

        DonwloadFileToPath(info.url, info.path, info.size, info.md5, info.write_callback, info.callback, info.error_callback);
    }

    private static void OnDownloadFileError(RequestState state)
    {
        // The temp file is kept, so a later DonwloadFileToPath call resumes from its length.
        CloseFileTemp();

        FileInfos info = (FileInfos) state.userData;

        if (info.error_callback != null)
        {
            info.error_callback(info);
        }
    }

    private static void CloseFileTemp()
    {
        if(m_file_opened != null)
        {
            m_file_opened.Close();
            m_file_opened = null;
        }
    }

    /// <summary>
    /// Closes any open temp file, then sets the flag that stops every request that is still
    /// reading.
    /// </summary>
    public static void Abort()
    {
        CloseFileTemp();
        abort = true;
    }
}
