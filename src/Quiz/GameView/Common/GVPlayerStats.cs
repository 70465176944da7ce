/*
 * Fills a player statistics panel each time GVStatesManager reports a new current player, but only
 * while logged in. VGetReferences caches the text meshes, the two clipped bar sprites and the
 * three number transforms by child path. Setup then writes the counts and a rounded victory/defeat
 * ratio colored green or red. It also lays out a three-part bar: the victory and draw sprites are
 * clipped to their shares and each number is centred over its segment.
 */
using UnityEngine;
using SOLLETRO;
using SOLLETRO.Utils;
using Quiz.GameView.States;

namespace Quiz.GameView.Common
{
public class GVPlayerStats : GameBehaviour
{
    private tk2dTextMesh m_total;
    private tk2dTextMesh m_ratio;
    private tk2dTextMesh m_victories;
    private tk2dTextMesh m_defeats;
    private tk2dTextMesh m_draws;
    private tk2dTextMesh m_highscore;
    private tk2dClippedSprite m_victoriesSprite;
    private tk2dClippedSprite m_drawsSprite;
    private Transform m_victoriesNumber;
    private Transform m_drawsNumber;
    private Transform m_defeatsNumber;
    private Color m_red = new Color(192f / 255f, 0f, 96f / 255f, 1f);
    private Color m_green = new Color(97f / 255f, 203f / 255f, 49f / 255f, 1f);

    internal override void VAwake()
    {
        base.VAwake();
        // Subscribed here and removed in OnDestroy, so a destroyed panel is no longer called on
        // player changes.
        GVStatesManager.instance.CurrentPlayerChanged += Setup;
    }

    internal void OnDestroy()
    {
        GVStatesManager.instance.CurrentPlayerChanged -= Setup;
    }

    protected override void VGetReferences()
    {
        base.VGetReferences();

        m_total = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Stats summary/Player games played").gameObject);
        m_ratio = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Stats summary/Player ratio").gameObject);
        m_victories = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Stats bar/Victory number").gameObject);
        m_defeats = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Stats bar/Lose number").gameObject);
        m_draws = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Stats bar/Draw number").gameObject);
        m_highscore = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Best score/Score number").gameObject);

        m_victoriesSprite = GameObjectUtils.GetComponent<tk2dClippedSprite>(transform.Find("Stats bar/Victory Bar").gameObject);
        m_drawsSprite = GameObjectUtils.GetComponent<tk2dClippedSprite>(transform.Find("Stats bar/Draw Bar").gameObject);

        m_victoriesNumber = transform.Find("Stats bar/Victory number");
        m_defeatsNumber = transform.Find("Stats bar/Lose number");
        m_drawsNumber = transform.Find("Stats bar/Draw number");
    }

    private void Setup(Player profile)
    {
        // When not logged in nothing is written, so the panel keeps whatever it showed before.
        if (!GVStatesManager.instance.IsLoggedIn) return;

        float sideSpace = -2.5f;
        // Only y and z of the victory number's starting position are reused, for all three
        // numbers; x is recomputed below.
        Vector3 numberPos = m_victoriesNumber.transform.localPosition;
        
        m_total.text = profile.TotalGames.ToString();
        // The ratio is rounded to two decimals: 7 wins and 3 defeats give 7/3*100 = 233.33,
        // rounded to 233, shown as 2.33. With no defeats the ratio is simply the win count, so 0
        // wins and 0 defeats give 0, shown in red.
        float ratio = profile.m_defeats > 0 ? Mathf.Round((float)profile.m_victories / (float)profile.m_defeats * 100f) / 100f : (profile.m_victories);
        m_ratio.text = ratio.ToString();
        m_ratio.color = ratio >= 1 ? m_green : m_red;

        m_victories.text = profile.m_victories.ToString();
        m_defeats.text = profile.m_defeats.ToString();
        m_draws.text = profile.m_draws.ToString();
        m_highscore.text = profile.m_highscore.ToString();

        float victoriesPercent = profile.TotalGames != 0 ? (float)profile.m_victories / (float)profile.TotalGames : 0f;
        // With no games played the shares are 0 victories, 1 draws and 0 defeats, so the draw bar
        // fills the whole width.
        float drawsPercent = profile.TotalGames != 0 ? (float)profile.m_draws / (float)profile.TotalGames : 1f;
        float defeatsPercent = profile.TotalGames != 0 ? (float)profile.m_defeats / (float)profile.TotalGames : 0f;

        // The clip rects are in the sprite's normalized space. At 40% victories the rect spans
        // -0.6 to 0.4, showing the left 40%. At 25% draws the draw rect starts at 0.75, showing
        // the right quarter.
        m_victoriesSprite.ClipRect = new Rect(0 - (1 - victoriesPercent), 0, 1, 1);
        m_drawsSprite.ClipRect = new Rect(1 - drawsPercent, 0, 10, 1);

        // The bar spans 5 units starting at -2.5, so a segment's centre lies half its width past
        // its start. With shares 0.4/0.4/0.2 the numbers land at -1.5, 0.5 and 2.0.
        float position = sideSpace + victoriesPercent * 5f / 2;
        m_victoriesNumber.localPosition = new Vector3(position, numberPos.y, numberPos.z);
        m_victoriesNumber.gameObject.SetActive(victoriesPercent > 0);

        // Each step adds half of the previous segment plus half of the next one. The step is at
        // least 0.15, so labels of tiny segments still sit apart.
        position += Mathf.Clamp((victoriesPercent * 5f / 2 + defeatsPercent * 5f / 2), 0.15f, float.MaxValue);
        m_defeatsNumber.localPosition = new Vector3(position, numberPos.y, numberPos.z);
        m_defeatsNumber.gameObject.SetActive(defeatsPercent > 0);

        position += Mathf.Clamp((defeatsPercent * 5f / 2 + drawsPercent * 5f / 2), 0.15f, float.MaxValue);
        m_drawsNumber.localPosition = new Vector3(position, numberPos.y, numberPos.z);
        m_drawsNumber.gameObject.SetActive(drawsPercent > 0);
    }
}
}
