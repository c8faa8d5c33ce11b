/*
 * Tests the news panel against the host's "news" data. The panel stays inactive until its loader
 * and text fields are set and is then activated. The test pages with ButtonNext and ButtonPrev,
 * waits each time until the title is shown and the loader hidden, and checks the header, the title
 * and the start of the body. Paging past the last item wraps to the first, and back from the first
 * wraps to the last.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class NewsTests
{
	[Fact]
	public void NewsArriveAndPagingShowsEachInTurn()
	{
		Host.Start("news");
		GameObject panel = new GameObject("News");
		panel.SetActive(false);
		NewsReciever news = panel.AddComponent<NewsReciever>();
		news.loader = new GameObject("Loader");
		news.newsHeader = new GameObject("Header").AddComponent<Text>();
		news.newsTitle = new GameObject("Title").AddComponent<Text>();
		GameObject body = new GameObject("Body");
		Text content = body.AddComponent<Text>();
		news.smartText = body.AddComponent<SmartText>();
		panel.SetActive(true);

		void Shows(string header, string title, string text)
		{
			Assert.True(Host.Run(() => news.newsTitle.text == title && !news.loader.activeSelf), title);
			Assert.Equal(header, news.newsHeader.text);
			Assert.StartsWith(text, content.text);
		}
		Shows("Новости 1/3", "Турнир выходного дня (2017-06-02)", "В субботу");
		news.ButtonNext();
		Shows("Новости 2/3", "Новые столы (2017-05-20)", "Открыты столы");
		news.ButtonNext();
		Shows("Новости 3/3", "Бонус за вход (2017-05-01)", "Каждый день");
		news.ButtonNext();
		Shows("Новости 1/3", "Турнир выходного дня (2017-06-02)", "В субботу");
		news.ButtonPrev();
		Shows("Новости 3/3", "Бонус за вход (2017-05-01)", "Каждый день");
	}
}
