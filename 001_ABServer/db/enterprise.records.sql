-- Enterprise tables that saves and lists of FABDataService and ABUtilityService name.

-- Training videos the help lists (seq, title, a link in Hindi and in English).
CREATE TABLE ab_video_link (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, seq int NOT NULL DEFAULT 0, title varchar(200) NULL,
  description varchar(500) NULL, hindi_link varchar(500) NULL, english_link varchar(500) NULL, sync_state int NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

