/*
 * Files a fixed issue on a GitHub repository via Octokit, authenticating the shared client with a
 * token first, then logging the created issue's URL to Unity.
 */
using Octokit;
using UnityEngine;



	public static class IssueReporter
	{
		private static string clientId = "YOUR_CLIENT_ID";
		
		//building this client once is more efficient!
		private static GitHubClient client = new GitHubClient(new ProductHeaderValue("my-cool-app"));
		
		public static async void ReportIssue()
		{
		var secret="YOUR_ACCESS_TOKEN";
		var credentials = new Credentials(secret);
		// Set on the shared static client, so later requests through it also use these
		// credentials.
		client.Credentials = credentials;
		
		var issue = new NewIssue("Issue title here");
		issue.Body = "Something doesn\'t work and we\'re reporting it.";
		
		var createdIssue = await client.Issue.Create("example-owner", "rhythm-quest", issue);
		Debug.Log(createdIssue.Url) ;
		}
		
	}
