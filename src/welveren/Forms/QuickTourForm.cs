/*
 * Runs a paged tour dialog in which each step is a set of images swapped into one picture box. An
 * image is chosen either by hovering over its hit rectangles or by a timer that cycles through
 * them. The constructor builds the step table, hooks mouse movement and starts at step 0.
 * SetCurrentStep, OnMouseMove and OnTimer share currentStep and currentArea as the record of which
 * image is showing. Hovering on an area pauses the timer and moving off every area restarts it; on
 * close the timer is disposed and the suppress checkbox is written to the registry settings.
 */
using DevExpress.XtraEditors;
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DevExpress.Utils.Extensions;

namespace welveren.Forms
{
    public partial class QuickTourForm : XtraForm
    {
        /// <summary>
        /// EnableTimer uses this as both the first delay and the repeat interval, so each image
        /// stays for three seconds while cycling.
        /// </summary>
        private const int TIMER_PERIOD = 3000;
        private const int TIMER_DELAY = 3000;

        /// <summary>
        /// Created with only a callback, so it has an infinite due time and does nothing until
        /// EnableTimer calls Change.
        /// </summary>
        private System.Threading.Timer timer;
        private Step[] steps = Array.Empty<Step>();
        /// <summary>
        /// -1 means no step is shown yet, which guarantees that the first SetCurrentStep(0) call
        /// passes its change check.
        /// </summary>
        private int currentStep = -1;
        /// <summary>
        /// Index into the current step's areas; hover and timer share it, so cycling resumes after
        /// whatever image was last shown.
        /// </summary>
        private int currentArea = -1;


        public QuickTourForm()
        {
            InitializeComponent();

            // Area 0 of every step uses Rectangle.Empty, which contains no point, so it is reached
            // only through SetCurrentStep or the timer wrapping around, and it shows the step's
            // starting image. Rectangles are in picture box client coordinates because MouseMove
            // is hooked on pictureBox1.
            steps = new Step[]
            {
                // Step 1
                new Step(0, new InteractiveArea[]
                {
                    new InteractiveArea(new Rectangle[] { Rectangle.Empty }, () =>
                    {
                        pictureBox1.Image = Properties.Resources.Step1_0;
                    }),
                    new InteractiveArea(new Rectangle[]
                    {
                        new Rectangle(20, 150, 282, 16),
                        new Rectangle(327, 134, 302, 14)
                    }, () =>
                    {
                        pictureBox1.Image = Properties.Resources.Step1_1;
                    }),
                    new InteractiveArea(new Rectangle[]
                    {
                        new Rectangle(20, 172, 277, 16),
                        new Rectangle(328, 145, 79, 249)
                    }, () =>
                    {
                        pictureBox1.Image = Properties.Resources.Step1_2;
                    }),
                    new InteractiveArea(new Rectangle[]
                    {
                        new Rectangle(20, 194, 246, 16),
                        new Rectangle(407, 145, 375, 126)
                    }, () =>
                    {
                        pictureBox1.Image = Properties.Resources.Step1_3;
                    }),
                    new InteractiveArea(new Rectangle[]
                    {
                        new Rectangle(20, 216, 289, 16),
                        new Rectangle(407, 271, 375, 123)
                    }, () =>
                    {
                        pictureBox1.Image = Properties.Resources.Step1_4;
                    }),
                }),

                // Step 2
                new Step(1, new InteractiveArea[]
                {
                    new InteractiveArea(new Rectangle[] { Rectangle.Empty }, () =>
                    {
                        pictureBox1.Image = Properties.Resources.Step2_0;
                    }),
                    new InteractiveArea(new Rectangle[]
                    {
                        new Rectangle(26, 154, 279, 49),
                        new Rectangle(413, 139, 94, 115)
                    }, () =>
                    {
                        pictureBox1.Image = Properties.Resources.Step2_1;
                    }),
                    new InteractiveArea(new Rectangle[]
                    {
                        new Rectangle(25, 213, 272, 35),
                        new Rectangle(328, 147, 85, 123)
                    }, () =>
                    {
                        pictureBox1.Image = Properties.Resources.Step2_2;
                    }),
                    new InteractiveArea(new Rectangle[]
                    {
                        new Rectangle(25, 282, 284, 72),
                        new Rectangle(327, 270, 85, 126)
                    }, () =>
                    {
                        pictureBox1.Image = Properties.Resources.Step2_3;
                    }),
                }),

                // Step 3
                new Step(2, new InteractiveArea[]
                {
                    new InteractiveArea(new Rectangle[] { Rectangle.Empty }, () =>
                    {
                        pictureBox1.Image = Properties.Resources.Step3_0;
                    }),
                    new InteractiveArea(new Rectangle[]
                    {
                        new Rectangle(19, 126, 271, 58),
                        new Rectangle(411, 144, 151, 132)
                    }, () =>
                    {
                       pictureBox1.Image = Properties.Resources.Step3_1;
                    }),
                    new InteractiveArea(new Rectangle[]
                    {
                        new Rectangle(19, 197, 267, 66),
                        new Rectangle(561, 144, 218, 130)
                    }, () =>
                    {
                        pictureBox1.Image = Properties.Resources.Step3_2;
                    })
                }),

                // Step 4
                new Step(3, new InteractiveArea[]
                {
                    new InteractiveArea(new Rectangle[] { Rectangle.Empty }, () =>
                    {
                        pictureBox1.Image = Properties.Resources.Step4_0;
                    }),
                    new InteractiveArea(new Rectangle[]
                    {
                        new Rectangle(20, 123, 287, 52),
                        new Rectangle(571, 157, 211, 118)
                    }, () =>
                    {
                        pictureBox1.Image = Properties.Resources.Step4_1;
                    }),
                    new InteractiveArea(new Rectangle[]
                    {
                        new Rectangle(18, 182, 289, 72),
                        new Rectangle(405, 281, 150, 115)
                    }, () =>
                    {
                        pictureBox1.Image = Properties.Resources.Step4_2;
                    }),
                    new InteractiveArea(new Rectangle[]
                    {
                        new Rectangle(18, 258, 300, 70)
                    }, () =>
                    {
                        pictureBox1.Image = Properties.Resources.Step4_3;
                    }),
                    new InteractiveArea(new Rectangle[]
                    {
                        new Rectangle(20, 333, 300, 57),
                        new Rectangle(407, 280, 780, 394)
                    }, () =>
                    {
                        pictureBox1.Image = Properties.Resources.Step4_4;
                    })
                }),
            };

            pictureBox1.MouseMove += OnMouseMove;

            chkSuppress.Checked = Program.registrySettings.SuppressGettingStarted;
            // The callback fires on a thread-pool thread, so it goes through SafeBeginInvoke to
            // run OnTimer against the form instead of touching the controls from that thread.
            timer = new System.Threading.Timer(s => this.SafeBeginInvoke(f => f.OnTimer(s)));
            // Must follow filling steps and creating timer, since it runs an area handler and
            // calls EnableTimer.
            SetCurrentStep(0);
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (currentStep < 0 || currentStep >= steps.Length)
                return;

            // The first area with a rectangle containing the cursor wins; e.Location is relative
            // to the picture box.
            for (int i = 0, iCount = steps[currentStep].areas.Length; i < iCount; i++)
            {
                var area = steps[currentStep].areas[i];
                if (area.rects.Any(r => r.Contains(e.Location)))
                {
                    // Pauses cycling while the cursor rests on an area, so the hovered image stays
                    // put.
                    EnableTimer(false);
                    // Further moves inside the same area do not re-run the handler.
                    if (currentArea != i)
                    {
                        currentArea = i;
                        area.handler();
                    }
                    return;
                }
            }

            // Reached when the cursor is on no area. Each such move calls Change and restarts the
            // due time, so the cycle advances only after 3000 ms without mouse movement off the
            // areas.
            EnableTimer(true);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Disposing here stops further ticks from being queued to the closed form.
            timer.Dispose();

            Program.registrySettings.SuppressGettingStarted = chkSuppress.Checked;
        }

        private void EnableTimer(bool enable)
        {
            // Enabling sets both due time and period to 3000 ms; disabling sets an infinite due
            // time, which halts ticks while keeping the timer usable.
            timer.Change(enable ? TIMER_PERIOD : Timeout.Infinite, TIMER_PERIOD);
        }

        private void OnTimer(object? state)
        {
            if (currentStep < 0 || currentStep >= steps.Length)
                return;

            var step = steps[currentStep];
            // Advances and wraps: in step 1, which has 5 areas, currentArea 4 becomes 5 % 5 = 0,
            // returning to the starting image.
            currentArea = (++currentArea) % step.areas.Length;
            step.areas[currentArea].handler();
        }

        private void btnPrev_Click(object sender, EventArgs e)
        {
            SetCurrentStep(currentStep - 1);
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            SetCurrentStep(currentStep + 1);
        }

        private void SetCurrentStep(int newStep)
        {
            // Clamps into 0..steps.Length-1: with 4 steps, -1 becomes 0 and 4 becomes 3, so a
            // click past either end changes nothing.
            newStep = Math.Max(0, Math.Min(newStep, steps.Length - 1));
            // An unchanged step leaves the image and the timer as they are.
            if (newStep != currentStep)
            {
                currentStep = newStep;
                currentArea = 0;

                steps[currentStep].areas[currentArea].handler();
                // Restarts the 3000 ms countdown so the new step's first image gets a full
                // interval.
                EnableTimer(true);
                // Disabling the buttons at either end mirrors the clamp above.
                btnNext.Enabled = currentStep < steps.Length - 1;
                btnPrev.Enabled = currentStep > 0;
            }
        }

        /// <summary>
        /// Areas are kept in cycling order; index 0 is the default image.
        /// </summary>
        private record Step(int stepNo, InteractiveArea[] areas);
        /// <summary>
        /// An area is hit when any of its rectangles contains the cursor, and its handler swaps the
        /// picture box image.
        /// </summary>
        private record InteractiveArea(Rectangle[] rects, Action handler);
    }
}
