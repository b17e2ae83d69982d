/*
 * Conditions that compare elapsed time against a stored span using a stored comparison operator.
 * The abstract base holds the span and operator, and each subclass measures time from a different
 * starting point: install, last interstitial ad, last paid reward ad, or app start. IsSatisfied
 * hands the elapsed time to Calculator.Calculate as the first operand, the operator second and the
 * span third.
 */
using HyperCasual.Conditions;
using HyperCasual.User;

namespace HyperCasual.Conditions
{
    /// <summary>
    /// 時間間隔済み（抽象クラス）
    /// </summary>
    public abstract class IntervalCondition : Condition
    {
        /// <summary>
        /// 時間間隔
        /// </summary>
        protected UnityTimeSpan span = UnityTimeSpan.CreateFromTotalSeconds(0);

        /// <summary>
        /// 大小比較
        /// </summary>
        protected Calculator.CompareOperation compare = Calculator.CompareOperation.LessThanOrEqualTo;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="span">時間間隔</param>
        /// <param name="compare">大小比較</param>
        public IntervalCondition(UnityTimeSpan span, Calculator.CompareOperation compare)
        {
            this.span = span;
            this.compare = compare;
        }

        /// <summary>
        /// 文字列にして返す
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            // The result is the class tag, then the operator's mark from Calculator.ToMarkString,
            // then the span, all inside square brackets.
            return string.Format("[{0}{1}{2}]", "IntervalCondition", Calculator.ToMarkString(this.compare), this.span);
        }
    }

    /// <summary>
    /// インストールからの時間間隔条件を満たしていたら実行
    /// </summary>
    public class IntervalFromInstallCondition : IntervalCondition
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="span">時間間隔</param>
        /// <param name="compare">大小比較</param>
        public IntervalFromInstallCondition(UnityTimeSpan span, Calculator.CompareOperation compare)
            : base(span, compare) { }

        /// <summary>
        /// インストールからの経過時間が指定時刻より前/後かを判定
        /// </summary>
        public override bool IsSatisfied()
        {
            // The install-based elapsed time comes from UserDataManager as a TimeSpan, so it is
            // compared with the span converted by ToTimeSpan.
            return Calculator.Calculate(UserDataManager.Instance.GetTimeSpanFromInstall(), this.compare, this.span.ToTimeSpan());
        }
    }

    /// <summary>
    /// 最後にインタースティシャル広告を表示してからの時間間隔条件を満たしていたら実行
    /// </summary>
    public class IntervalFromLastInterstitialAdCondition : IntervalCondition
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="span">時間間隔</param>
        /// <param name="compare">大小比較</param>
        public IntervalFromLastInterstitialAdCondition(UnityTimeSpan span, Calculator.CompareOperation compare)
            : base(span, compare) { }

        public override bool IsSatisfied()
        {
            // The elapsed time is local DateTime.Now minus the stored show time. For example, an
            // ad shown 90 s ago with a 60 s span passes 90 s and 60 s to Calculate.
            return Calculator.Calculate(System.DateTime.Now - ADSController.Instance.LastInterstitialShownTime, this.compare, this.span.ToTimeSpan());
        }
    }

    /// <summary>
    /// 最後にリワード広告が成功してからの時間間隔条件を満たしていたら実行
    /// </summary>
    public class IntervalFromLastRewardAdSuccessCondition : IntervalCondition
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="span">時間間隔</param>
        /// <param name="compare">大小比較</param>
        public IntervalFromLastRewardAdSuccessCondition(UnityTimeSpan span, Calculator.CompareOperation compare)
            : base(span, compare) { }

        public override bool IsSatisfied()
        {
            // Same as the interstitial check, but it measures from ADSController's
            // LastRewardPaidTime.
            return Calculator.Calculate(System.DateTime.Now - ADSController.Instance.LastRewardPaidTime, this.compare, this.span.ToTimeSpan());
        }
    }

    /// <summary>
    /// 起動からの時間間隔条件を満たしていたら実行
    /// </summary>
    public class IntervalFromOpenCondition : IntervalCondition
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="span">時間間隔</param>
        /// <param name="compare">大小比較</param>
        public IntervalFromOpenCondition(UnityTimeSpan span, Calculator.CompareOperation compare)
            : base(span, compare) { }

        /// <summary>
        /// 起動からの経過時間が指定時刻より前/後かを判定
        /// </summary>
        public override bool IsSatisfied()
        {
            // UnityEngine.Time.time is seconds since startup as a float, so the span is compared
            // as ToTotalSeconds rather than as a TimeSpan.
            return Calculator.Calculate(UnityEngine.Time.time, this.compare, this.span.ToTotalSeconds());
        }
    }
}
