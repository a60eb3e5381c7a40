namespace Wcct.Infrastructure
{
    /// <summary>
    /// Feeds the tray: activities and indications, one by one or as whole collections, and
    /// balloon tips.
    /// </summary>
    public interface ITrayDataService
    {
        void AddActivityCollection(ISpecializedObservableCollection<object> activities);

        bool RemoveActivityCollection(ISpecializedObservableCollection<object> activities);

        void AddActivity(object activity);

        bool RemoveActivity(object activity);

        void AddIndicationCollection(ISpecializedObservableCollection<Indication> indications);

        bool RemoveIndicationCollection(ISpecializedObservableCollection<Indication> indications);

        void AddIndication(Indication indication);

        bool RemoveIndication(Indication indication);

        void ShowBalloonTip(int timeout, string tipTitle, string tipText, int tipIcon);
    }
}
