/*
 * One answer mapped from JSON keys id, givenAnswer and score; defaults are id -1, empty text and
 * an int.MinValue score.
 */
using System;
using SOLLETRO.Utils;

[Serializable]
public class Answer
{
	[JSONField("id", null)]
	public int m_id;

	[JSONField("givenAnswer", null)]
	public string m_givenAnswer;

	[JSONField("score", null)]
	public int m_score;

	public Answer()
	{
		m_id = -1;
		m_givenAnswer = string.Empty;
		m_score = int.MinValue;
	}
}
