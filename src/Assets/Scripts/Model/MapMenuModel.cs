namespace Assets.Scripts.Model
{
    // One map record, kept in PlayerPrefs as "Level_IsOpen_Star_IsWin".
    public class MapMenuModel
    {
        public int Level;
        public int IsOpen;
        public int Star;
        public int IsWin;
    }
}
