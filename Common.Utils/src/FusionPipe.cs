using System;
using System.IO.Pipes;
using System.Threading.Tasks;
using Common.Utils.Misc;
using ZALRIRO.Common.Utils;

namespace Common.Utils
{
	/// <summary>
	/// One message per connection: a sender connects, writes one serialized object and disconnects.
	/// The listener reads it to end of stream and opens a fresh server instance (off Windows, before
	/// reading).
	/// </summary>
	public class FusionPipe<TPipeObject> where TPipeObject: SerializableXmlObject<TPipeObject>
	{
		protected string _pipeName;
		protected NamedPipeClientStream _pipeClient;
		protected NamedPipeServerStream _pipeServer;
		protected LockOptions _readingLock = new LockOptions(1);
		protected bool _isListening;

		private ILogWriter _log;

		public FusionPipe(string pipeName, ILogWriter log)
		{
			// The Windows user name is appended, so each user has a separate channel.
			_pipeName = pipeName + Environment.UserName;
			_log = log;
		}

		/// <summary>
		/// Valid only after OpenPipeClient has created the client.
		/// </summary>
		public bool IsConnected => _pipeClient.IsConnected;

		public void OpenPipeClient()
		{
			try {
				WriteMessage($"Connecting to pipe {_pipeName}");
				_pipeClient = new NamedPipeClientStream(".", _pipeName, PipeDirection.Out, PipeOptions.Asynchronous);
				// Waits up to 60 seconds for a listening server. A timeout is logged and rethrown.
				_pipeClient.Connect(60000);
				WriteMessage($"Connected to pipe {_pipeName}");
			} catch (Exception ex) {
				WriteMessage($"Exception in connecting to pipe {_pipeName}. Message: {ex.Message}");
				ClosePipeClient();
				throw;
			}
		}

		public void ClosePipeClient()
		{
			if (_pipeClient != null) {
				_pipeClient.Dispose();
				_pipeClient = null;
			}
		}

		public void StopListening()
		{
			// Cleared first so that a connection callback taking the lock afterwards does nothing.
			_isListening = false;

			// Disposal runs on a background task so the caller does not block behind a read in
			// progress.
			Task.Run(() => {
				// This line makes sure that the StopListening can only be called when we are not reading the stream
				// if we are reading the stream and we call StopListening, then the code will wait here until the task 
				// inside the CreateCallbackObjectFromStream is finished
				using (_readingLock.Wait()) {
					if (_pipeServer != null && !_isListening) {
						_pipeServer.Dispose();
						_pipeServer = null;
						WriteMessage($"Stopped listening objects");
					}
				}
			});
		}

		public void StartListening(Func<TPipeObject, Task> pipeCallback)
		{
			_isListening = true;

			try {
				CreatePipeServerStream(pipeCallback);
			} catch (Exception ex) {
				WriteError("StartListening Exception!", ex);
			}
		}

		private void CreatePipeServerStream(Func<TPipeObject, Task> pipeCallback)
		{
			// A second StartListening while a server exists does not create another instance.
			if (_pipeServer != null) {
				return;
			}

			// Only the current user and built-in Administrators may open the pipe.
			PipeAccessRights pipeAccessRights = PipeAccessRights.ReadData | PipeAccessRights.WriteData | PipeAccessRights.ReadAttributes | PipeAccessRights.WriteAttributes |
			                                    PipeAccessRights.ReadExtendedAttributes | PipeAccessRights.WriteExtendedAttributes | PipeAccessRights.CreateNewInstance | PipeAccessRights.ReadPermissions;

			// Asynchronous is required for BeginWaitForConnection. Zero buffer sizes use the
			// system defaults. Byte mode: the reader reads to end of stream, so each connection
			// carries one message either way, and message mode exists only on Windows.
			if (OperatingSystem.IsWindows()) {
				PipeSecurity pipeSecurity = new PipeSecurity();
				using (System.Security.Principal.WindowsIdentity currentIdentity = System.Security.Principal.WindowsIdentity.GetCurrent()) {
					pipeSecurity.AddAccessRule(new PipeAccessRule(currentIdentity.User, pipeAccessRights, System.Security.AccessControl.AccessControlType.Allow));
				}
				pipeSecurity.AddAccessRule(new PipeAccessRule(new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.BuiltinAdministratorsSid, null), pipeAccessRights, System.Security.AccessControl.AccessControlType.Allow));

				_pipeServer = NamedPipeServerStreamAcl.Create(
					_pipeName, // The unique pipe name.
					PipeDirection.InOut,
					NamedPipeServerStream.MaxAllowedServerInstances,
					PipeTransmissionMode.Byte,
					PipeOptions.Asynchronous,
					0,
					0,
					pipeSecurity);
			} else {
				// Access rules exist only on Windows; elsewhere the pipe is a socket file of the
				// current user.
				_pipeServer = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
					PipeTransmissionMode.Byte, PipeOptions.Asynchronous, 0, 0);
			}

			WriteMessage("Instance created, opening pipe...");
			_pipeServer.BeginWaitForConnection(CreateCallbackObjectFromStream, pipeCallback);
			WriteMessage("Waiting for connections...");
		}

		public async void CreateCallbackObjectFromStream(IAsyncResult ar)
		{
			// This line makes sure that only one task is reading the stream, other tries to read
			// will wait here. However, StopListening can still call this and wait for the task to get completed
			using (await _readingLock.WaitAsync()) {
				if (_isListening) {
					NamedPipeServerStream pipeServer = _pipeServer;
					try {
						WriteMessage("Received data");
						Func<TPipeObject, Task> pipeCallback = (Func<TPipeObject, Task>)ar.AsyncState;
						pipeServer.EndWaitForConnection(ar);

						// Off Windows the instances share one listening socket, which closes with
						// the last instance and drops the senders waiting on it: the next instance
						// listens before this one is read. On Windows a sender waits for it.
						if (!OperatingSystem.IsWindows()) {
							_pipeServer = null;
							CreatePipeServerStream(pipeCallback);
						}

						using (System.IO.StreamReader streamReader = new System.IO.StreamReader(pipeServer)) {
							// ReadToEnd returns only when the sender closes its end. Empty text,
							// as sent for a null object, ends the loop without a callback.
							while (pipeServer.IsConnected && streamReader.ReadToEnd() is string serverString && !string.IsNullOrEmpty(serverString)) {
								TPipeObject pipeObject = GetCallbackObject(serverString);
								// The callback is not awaited, so a slow handler does not hold the
								// reading lock. Its failures do not reach the catch below.
								Task.Run(() => pipeCallback(pipeObject));
							}
						}
						
						pipeServer.Dispose();

						// A new instance is needed to accept the next sender.
						if (OperatingSystem.IsWindows()) {
							_pipeServer = null;
							CreatePipeServerStream(pipeCallback);
						}
					} catch (Exception ex) {
						WriteError("CreateCallbackObjectFromStream Exception!", ex);
						// The failed instance is closed. A new one is opened unless one already
						// listens (off Windows it was opened before reading).
						try {
							if (_pipeServer == pipeServer) {
								_pipeServer = null;
							}
							CreatePipeServerStream((Func<TPipeObject, Task>)ar.AsyncState);
						} catch (Exception recreateEx) {
							WriteError("CreateCallbackObjectFromStream Exception!", recreateEx);
						} finally {
							pipeServer?.Dispose();
						}
					}
				}
			}
		}

		public void SendObject(TPipeObject pipeObject)
		{
			bool isConnectedNow = false;

			// A client opened here is closed after this one send.
			if (_pipeClient == null) {
				isConnectedNow = true;
				OpenPipeClient();
			}

			try {
				if (_pipeClient.IsConnected) {

					WriteMessage("Sending data");
					string sendableObject = GetSendableObject(pipeObject);

					if (sendableObject != null) {
						using (System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(_pipeClient)) {
							streamWriter.Write(sendableObject);
							streamWriter.Flush();
							// Blocks until the listener has read every written byte. Off Windows there is
							// no drain: the bytes stay in the socket for the listener after the close.
							if (OperatingSystem.IsWindows()) {
								_pipeClient.WaitForPipeDrain();
							}
							WriteMessage("Data sent");
						}
					}
				}
			} finally {
				if (isConnectedNow) {
					ClosePipeClient();
				}
			}
		}

		protected virtual TPipeObject GetCallbackObject(string serverString)
		{
			return SerializableXmlObject<TPipeObject>.Deserialize(serverString);
		}

		protected virtual string GetSendableObject(TPipeObject pipeObject)
		{
			string objectString = String.Empty;

			if (pipeObject != null) {
				objectString = pipeObject.Serialize();
			}

			return objectString;
		}

		private void WriteMessage(string message)
		{
			message = _pipeName + ": " + message;
			_log?.Information($"{message}");
		}

		private void WriteError(string message, Exception ex)
		{
			message = _pipeName + ": " + message;
			_log?.Error($"{message}", ex);
		}
	}
}
