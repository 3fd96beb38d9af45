/*
 * Rx wrappers for blocking HttpWebRequest work. GetResponseAsObservable runs GetResponse off the
 * main thread and delivers the response on the main thread. DownloadDataAsync streams a response
 * body into a file, reports progress as a fraction and can check an MD5 digest.
 * ReadThenWriteAsObservable copies the stream in chunks on the thread pool and emits each chunk's
 * byte count. DownloadDataAsync sums those counts and divides by ContentLength.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;

using UnityEngine;
using UniRx;

public static class WebRequestExtensions
{
	public static IObservable<HttpWebResponse> GetResponseAsObservable (this HttpWebRequest request)
	{
		return Observable.Create<HttpWebResponse> (observer =>
		{
			// Set when the subscriber disposes. A response that arrives afterwards is then aborted
			// and closed.
			var disposable = new BooleanDisposable();
			var webRequestDisposer = Observable.Start(() => {
				try {
					var webResponse = (HttpWebResponse) request.GetResponse();
					if (disposable.IsDisposed) {
						request.Abort();
						if (webResponse != null) {
							webResponse.Close();
						}
					}
					return webResponse;
				} catch (WebException we) {
					var webResponse = (HttpWebResponse) we.Response;
					if (disposable.IsDisposed) {
						request.Abort();
						if (webResponse != null) {
							webResponse.Close();
						}
						return webResponse;
					}
					throw;
				}
			}).ObserveOnMainThread().Subscribe(observer);
			return new CompositeDisposable (disposable, webRequestDisposer);
		});
	}
	
	public static IObservable<float> DownloadDataAsync(this HttpWebResponse response, string outPath, byte[] buffer, string hash = null)
	{
		return Observable.Create<float>(observer => {
			var inStream = response.GetResponseStream();
			var outStream = new FileStream(outPath, FileMode.Create);
			MD5 md5 = null;
			if(!string.IsNullOrEmpty(hash))
			{
				md5 = MD5.Create();
			}
			// Running totals: with a 4096-byte buffer and a ContentLength of 10000, the chunks are
			// 4096, 4096 and 1808, giving progress 0.4096, 0.8192 and 1.0.
			return Observable.Scan(ReadThenWriteAsObservable(inStream, outStream, buffer, md5), 0, (totalWriteLength, writeLength) => 
				{
					return totalWriteLength + writeLength;
				})
			.Select(totalWriteLength =>
				{
					return (float)totalWriteLength / (float)response.ContentLength;
				})
			.Finally(()=>
				{
					inStream.Close();
					outStream.Dispose();
					response.Close();
					if(md5 != null)
					{
						md5.Clear();
					}
				})
			.DoOnCancel(() => 
				{
					if(File.Exists(outPath))
					{
						File.Delete(outPath);
					}
				})
			.Subscribe(observer.OnNext,observer.OnError, () =>
				{
					if(md5 != null)
					{
						// The digest becomes lowercase hex with no dashes, so the expected hash
						// must be given in that form to match.
						var md5Hash = BitConverter.ToString(md5.Hash).ToLower().Replace("-", string.Empty);
						// A digest that differs is an error, and the file it came from is removed.
						if(md5Hash != hash)
						{
							// The output stream is closed before the file is deleted. The later
							// Dispose in Finally does no harm on a stream that is already closed.
							outStream.Dispose();
							File.Delete(outPath);
							observer.OnError(new InvalidDataException("MD5 " + md5Hash + " differs from " + hash));
							return;
						}
					}
					observer.OnCompleted();
				});
		})
		.ObserveOn(Scheduler.MainThread);
	}

	
	static IObservable<int> ReadThenWriteAsObservable(Stream inStream, Stream outStream, byte[] buffer, MD5 md5)
	{
		return Observable.Create<int>(outObserver=>
		{
			var disposable = new BooleanDisposable();
			var inObservable = Observable.Create<int>(inObserver => 
			{
				var readLength = 0;
				try {
					// Stops at end of stream, when Read returns 0, or once the subscription is
					// disposed.
					while(!disposable.IsDisposed && 0 < (readLength = inStream.Read(buffer, 0, buffer.Length)))
					{
						outStream.Write(buffer, 0, readLength);
						if(md5 != null)
						{
							md5.TransformBlock(buffer, 0, readLength, null, 0);
						}
						inObserver.OnNext(readLength);
					}
					// After disposal, neither the final MD5 block nor completion is signalled.
					if(disposable.IsDisposed)
					{
						return Disposable.Empty;
					}
					if(md5 != null)
					{
						// A zero-length final block finishes the digest so that md5.Hash can be
						// read.
						md5.TransformFinalBlock(buffer, 0, 0);
					}
					inObserver.OnCompleted();
				} catch(Exception e) {
					inObserver.OnError(e);
				}
				return Disposable.Empty;
			})
			.SubscribeOn(Scheduler.ThreadPool)
			.ObserveOn(Scheduler.MainThread);

			var inSubscription = inObservable.Subscribe(outObserver);
			return new CompositeDisposable(disposable, inSubscription);
		});	
	}
}
