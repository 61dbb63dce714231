/*
 * Fetches department data from the server during initialization and passes the result to the
 * office manager before reporting completion. A failed request and a response carrying an error
 * both fail the task through one shared path.
 */
using System.Collections.Generic;
using Services.Network;
using Services.Network.Responses;
using Services.Office;
using UnityEngine;
using Utils.Network;
using Utils.Task;
using Zenject;

namespace Initialization {
	public class InitOfficeManagerTask : InitializeTask {

		[Inject] private NetworkService _networkService;
		[Inject] private OfficeManger _officeManger;

		private List<GetDepartmentsResponse.Department> _departmentsDefinitions;
		private List<GetTasksResponse.Task> _tasksDefinitions;



		protected override void OnStart() {

			var departmentsLoader = _networkService.GetDepartments();
			departmentsLoader.Completed += DepartmentsLoaderOnCompleted;
			departmentsLoader.Failed+= DepartmentsLoaderOnFailed;
		}

		private void DepartmentsLoaderOnFailed( UrlLoader<GetDepartmentsResponse> urlLoader, string s ) {
			urlLoader.Completed-= DepartmentsLoaderOnCompleted;
			urlLoader.Failed-= DepartmentsLoaderOnFailed;
			Fail();
		}

		/// <summary>
		/// Both handlers are detached before the response is checked, so this loader cannot call
		/// back into the task again.
		/// </summary>
		private void DepartmentsLoaderOnCompleted( UrlLoader<GetDepartmentsResponse> urlLoader ) {
			urlLoader.Completed-= DepartmentsLoaderOnCompleted;
			urlLoader.Failed-= DepartmentsLoaderOnFailed;
			if (urlLoader.Response.HasError){
				Fail();
				return;
			}

			_officeManger.Init(urlLoader.Response.result);
			InvokeCompleted();
		}

		/// <summary>
		/// Stores ErrorInfo for the caller, logs the message, then signals failure.
		/// </summary>
		private void Fail() {
			ErrorInfo = new InitializeErrorInfo("Get my character task failed");
			Debug.LogError("Get my character task failed");
			InvokeFailed();
		}
	}
}
